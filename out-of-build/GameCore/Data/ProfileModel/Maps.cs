/*
 * Collection of maps synced from the server's map table, plus a selection slot that OnSync does
 * not touch.
 */
using System;
using Google.Protobuf.Collections;
using GameCore.Net.Rest;


namespace GameCore.Data.ProfileModel
{
    [Serializable]
	public class Maps : DictionaryBase<Maps, Map, IMap>, IMaps
	{
		public IMap LastMapSelected { get; set; }
		
		public Maps()
		{
		}
		
		public void OnSync(MapField<int, StateMap> maps)
		{
			foreach (var map in maps)
			{
				// Maps missing from the incoming table are kept; a key whose Id changed gets a
				// fresh Map.
				if (Elements.ContainsKey(map.Key))
				{
					if (Elements[map.Key].Id == map.Value.Id)
						Elements[map.Key].OnSync(map.Value);
					else 
						Elements[map.Key] = new Map(map.Key, map.Value);
				}
				else
				{
					Elements.Add(map.Key, new Map(map.Key, map.Value));	
				}
			}
		}
	}
}
