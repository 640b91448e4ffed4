/*
 * Spawns a pooled emotion bubble over a target and passes it a color, a tag and a fixed 1.5f
 * value. The singleton is read lazily from the GameObject that holds UIMap.inst.
 */
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
  public class UIMapEmotionAnimation : MonoBehaviour
  {
    #region singleton

    private static UIMapEmotionAnimation ist;

    public static UIMapEmotionAnimation Instance
    {
      get
      {
        if (ist == null)
        {
          ist = UIMap.inst.GetComponent<UIMapEmotionAnimation>();
        }
        return ist;
      }
    }
    #endregion

    public SimpleObjectPool pool;

    public void InitEmotion(Color color, string tag, Transform target)
    {
      GameObject bubbleObject = pool.GetObject();
      bubbleObject.SetActiveSafe(true);
      EmotionBubble emotion = bubbleObject.GetComponent<EmotionBubble>();
      emotion.InitBubble(color, tag, 1.5f, target);
    }
  }
}
