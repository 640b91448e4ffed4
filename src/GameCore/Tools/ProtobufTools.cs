using Google.Protobuf;

namespace GameCore.Tools
{
    public static class ProtobufTools
    {
        /// <summary>
        /// The message's type name and its fields as JSON, for the log.
        /// </summary>
        public static string ToDebugString(this IMessage msg)
        {
            return msg.Descriptor.Name + " " + JsonFormatter.Default.Format(msg);
        }
    }
}
