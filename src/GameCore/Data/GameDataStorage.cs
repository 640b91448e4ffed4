using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using GameCore.Tools;
using GameCore.Common.Game.Controller.AI;

namespace GameCore.Data
{
    /// <summary>
    /// Static store for AI configuration. It is filled once from JSON and then read through
    /// lookups.
    /// </summary>
    public class GameDataStorage
    {
        public static bool isInited = false;
        static Dictionary<string, AIAction> aiActions = new Dictionary<string, AIAction>();
        public static Dictionary<string, AILevel> aiLevels = new Dictionary<string, AILevel>();

        [System.Serializable]
        public class AIAction
        {
            public string Action;
            public string Class;
            public string Target;
            public string State;
        }

        [System.Serializable]
        public class AILevel : System.IDisposable
        {
            public string name;
            public Role role;
            public int level;
            public Dictionary<string, AIActionPriority> actions = new Dictionary<string, AIActionPriority>();

            public bool Disposed { get; private set; }

            public void Dispose()
            {
                if (Disposed) return;
                Disposed = true;
                name = null;
                foreach (var kvp in actions) kvp.Value.Dispose();
                actions.Clear();
                actions = null;
            }
        }

        [System.Serializable]
        public class AIActionPriority : System.IDisposable
        {
            public string Action;
            public int Modificator;
            public int Breakability;
            public Dictionary<string, int> roles = new Dictionary<string, int>();

            /// <summary>
            /// The role's weight is read from the same entry as an int.
            /// </summary>
            public void AddRole(string role, JSONNode node)
            {
                roles.Add(role, node[role].AsInt);
            }

            public bool Disposed { get; private set; }

            public void Dispose()
            {
                if (Disposed) return;
                Disposed = true;
                Action = null;
                roles.Clear();
                roles = null;
            }
        }

        public static void Init(string aiConfigJson)
        {
            // Only the first call parses. Later calls are ignored, even when they pass different
            // JSON.
            if (isInited) return;
            isInited = true;
            var json = JSON.Parse(aiConfigJson);
            ParseAIConfig(json);
        }

        static void ParseAIConfig(JSONNode node)
        {
            ParseAIActions(node);
            // Fixed level sets: Survivor1 to Survivor3 and Maniac1 to Maniac9, each read from a
            // key of the same name.
            for (int i = 1; i <= 3; i++)
            {
                ParseAILevel(node, Role.Survivor, i);
            }

            for (int i = 1; i <= 9; i++)
            {
                ParseAILevel(node, Role.Maniac, i);
            }
        }

        //Экшены общие для всех, формат один для всех
        static void ParseAIActions(JSONNode node)
        {
            List<JSONNode> actions = node["Actions"].Children.ToList();

            actions.ForEach(act =>
            {
                AIAction action = new AIAction();
                action.Action = (string)act["Action"];
                action.Class = (string)act["Class"];
                action.Target = (string)act["Target"];
                action.State = (string)act["State"];
                // Dictionary.Add throws when two actions share a name.
                aiActions.Add(action.Action, action);
            });
        }

        static void ParseAILevel(JSONNode node, Role role, int level)
        {
            // The enum name plus the level, e.g. Maniac and 2 gives "Maniac2".
            string name = role + "" + level;
            AILevel aiLevel = new AILevel();
            aiLevel.name = name;
            aiLevel.role = role;
            aiLevel.level = level;
            aiLevels.Add(name, aiLevel);

            List<JSONNode> actions = node[name].Children.ToList();
            actions.ForEach(action =>
            {
                AIActionPriority act = new AIActionPriority();
                act.Action = (string)action["Action"];
                act.Modificator = action["Modificator"].AsInt;
                act.Breakability = action["Breakability"].AsInt;
                aiLevel.actions.Add(act.Action, act);
                // Every AIRole name that appears as a key on this entry is stored with its int
                // weight.
                List<AIRole> aiRoles = EnumUtil.GetValues<AIRole>().ToList();
                aiRoles.ForEach(aiRole =>
                {
                    string rName = aiRole.ToString("G");
                    if (action[rName] != null)
                    {
                        act.AddRole(rName, action);
                    }
                });
            });
        }

        public static AIAction GetAIAction(string name)
        {
            return aiActions[name];
        }

        public static AILevel GetAILevel(Role role, int level)
        {
            string name = role + "" + level;
            // A level that was not loaded falls back to level 1 of the same role.
            if (!aiLevels.ContainsKey(name))
            {
                return GetAILevel(role, 1);
            }

            return aiLevels[name];
        }
    }
}
