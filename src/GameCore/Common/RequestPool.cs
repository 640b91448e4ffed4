/*
 * Lazily creates one component per request type on this GameObject and caches it by full type
 * name, so every later GetRequest<T> for the same type returns the same instance.
 */
using System.Collections.Generic;
using ResourceCollection;
using UnityEngine;

namespace GameCore.Common
{
    /// <summary>
    /// Родитель для запросов серверу
    /// </summary>
    public class RequestPool : MonoBehaviour 
	{
        private Dictionary<string, MonoBehaviour> request_pool = new Dictionary<string, MonoBehaviour>();

        public T GetRequest<T>() where T : MonoBehaviour
        {
            if (request_pool != null)
            {
                string name = typeof(T).FullName;
                if (request_pool.ContainsKey(name))
                    return request_pool[name] as T;
                else
                {
                    // The first call for a type adds the component here.
                    var new_request = gameObject.AddComponent<T>();
                    request_pool.Add(name, new_request);
                    return new_request;
                }
            }

            return null;
        }
	}
}
