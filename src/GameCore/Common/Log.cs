/*
 * Static logging helpers. Write and WriteError go to the Unity console when is_write is on, and
 * outside the editor errors are shown through NGUIDebug instead. WriteToScreen goes to NGUIDebug
 * only when screen output is enabled. The format overloads build the message with string.Format,
 * which throws if the placeholders and arguments do not match.
 */
using UnityEngine;

namespace GameCore.Common
{
    public class Log : ScriptableObject
    {
        #region Fields

        private static string logfile;
        private static bool  is_write = true;
        private static bool  is_write_to_screen;

        #endregion

        #region Methods

        public static void Write(string text)
        {
            if(!is_write) return;
            Debug.Log(text);
        }

        public static void Write(string format, params object[] parameters)
        {
            if(!is_write) return;
            Debug.Log(string.Format(format, parameters));
        }

        public static void WriteToScreen(string test)
        {
            // Screen output does not depend on is_write, and only this overload adds the LogWrite:
            // prefix.
            if(is_write_to_screen)
                NGUIDebug.Log("LogWrite: " + test);
        }

        public static void WriteToScreen(string format, params object[] parameters)
        {
            if(is_write_to_screen)
                NGUIDebug.Log(string.Format(format, parameters));
        }

        public static bool IsWriteToScreen
        {
            get { return is_write_to_screen; }
            set
            {
                is_write_to_screen = value;
                // Turning screen output off also clears what NGUIDebug already shows.
                if(!is_write_to_screen)
                    NGUIDebug.Clear();
            }
        }

        public static void WriteError(string text)
        {
            if(!is_write) return;
            if(Application.isEditor)
                Debug.LogError(text);
            else
                NGUIDebug.Log(text);
        }

        public static void WriteError(string format, params object[] parameters)
        {
            if(!is_write) return;
            if(Application.isEditor)
                Debug.LogError(string.Format(format, parameters));
            else
                NGUIDebug.Log(string.Format(format, parameters));
        }

        #endregion
    }
}
