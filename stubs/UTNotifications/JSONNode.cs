// Stand-in for UTNotifications' JSONNode (behind the repo's UTNotifications/JSON.cs facade): the SimpleJSON
// stand-in's parsed node under the name that facade uses.
using System.Text.Json.Nodes;

namespace UTNotifications
{
    public class JSONNode : SimpleJSON.JSONNode
    {
        JSONNode(JsonNode value) : base(value)
        {
        }

        public static new JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonNode.Parse(aJSON));
        }
    }
}
