/*
 * Progress cell for one daily bonus: it shows its icon while the bonus is unused and a check mark
 * once it is used.
 */
using UnityEngine;

public class UIDailyOffer_lot : MonoBehaviour {
    [SerializeField]
    private UI2DSprite _icon;

    [SerializeField]
    private UI2DSprite _isCheck;

    private State _state;

    public State LotState {
        get {
            return _state;
        }
        set {
            // The two sprites are exclusive, so exactly one of them is visible in either state.
            ReactiveUI.SetActiveSafe(_isCheck, value == State.Used);
            ReactiveUI.SetActiveSafe(_icon, value == State.NotUsed);
            switch (value) {
                case State.NotUsed:
                   
                    break;
                case State.Used:
                 
                    break;
            }
            _state = value;
        }
    }

    /// <summary>
    /// This property is write-only; InitDailyStocks sets it once per call.
    /// </summary>
    public Sprite Icon {
        set {
            _icon.sprite2D = value;
        }
    }
}
