/*
 * Spawns a pooled name bubble, activates it, binds it to a name and a target, and returns it so
 * the caller can keep a reference. The singleton is read lazily from the GameObject that holds
 * UIMap.inst.
 */
using Galvaro.Tools;
using UnityEngine;

namespace GameCore.UI.Map
{
  public class UIMapPlayerName : MonoBehaviour
  {
    #region singleton

    private static UIMapPlayerName ist;

    public static UIMapPlayerName Instance
    {
      get
      {
        if (ist == null)
        {
          ist = UIMap.inst.GetComponent<UIMapPlayerName>();
        }
        return ist;
      }
    }
    #endregion
    public SimpleObjectPool pool;

    public NameBubble InitName(string name, Transform target)
    {
      GameObject bubbleObject = pool.GetObject();
      bubbleObject.SetActiveSafe(true);
      NameBubble playerName = bubbleObject.GetComponent<NameBubble>();
      playerName.InitBubble(name, target);
      return playerName;
    }

  }
}
