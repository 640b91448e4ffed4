/*
 * Builds a slash-separated path from the scene root down to a GameObject and, as an extension,
 * hashes that path with MD5Util.
 */
using System.Xml.Serialization;
using GameCore.Tools;
using UnityEngine;
namespace GameCore.Tools
{
    public static class SerializationUtil
    {
        public static string GetGameObjectPathMD5(this GameObject obj)
        {
            return MD5Util.GetMD5(GetGameObjectPath(obj));
        }
        public static string GetGameObjectPath(GameObject obj)
        {
            // For example, "Btn" under "Panel" under root "UI" gives "/UI/Panel/Btn", with a
            // leading slash that GetObjectHierarhy does not add.
            string path = "/" + obj.name;
            while (obj.transform.parent != null)
            {
                obj = obj.transform.parent.gameObject;
                path = "/" + obj.name + path;
            }
            return path;
        }
    }
}
