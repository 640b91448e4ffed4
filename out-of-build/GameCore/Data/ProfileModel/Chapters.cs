/*
 * Collection of chapters kept in step with the server's chapter map. OnSync updates, replaces or
 * adds each chapter, then records the highest unlocked key.
 */
using System;
using Google.Protobuf.Collections;
using GameCore.Net.Rest;

namespace GameCore.Data.ProfileModel
{
	[Serializable]
	public class Chapters : DictionaryBase<Chapters, Chapter, IChapter>, IChapters
	{
	    /// <summary>
	    /// Not serialized, so it reads 0 after loading until OnSync runs.
	    /// </summary>
	    [NonSerialized]
	    int _unlockedChapter;
        public int UnlockedChapter { get { return _unlockedChapter; } }
		public Chapters()
		{
		}

		public void OnSync(MapField<int, StateChapter> chapters)
        {
            var unlockedChapter = 0;
            foreach (var chapter in chapters)
			{
				if (Elements.ContainsKey(chapter.Key))
				{
					if (Elements[chapter.Key].Id == chapter.Value.Id)
						Elements[chapter.Key].OnSync(chapter.Value);
					else
                        Elements[chapter.Key] = new Chapter(chapter.Key, chapter.Value);
				}
				else
				{
					Elements.Add(chapter.Key, new Chapter(chapter.Key, chapter.Value));
				}
			    // Example: synced keys 1, 2 and 5, all unlocked, give 5; an empty map gives 0.
			    if (Elements[chapter.Key].Unlocked.value)
			        unlockedChapter = Math.Max(unlockedChapter, chapter.Key);
			}
		    _unlockedChapter = unlockedChapter;
        }
	}
}
