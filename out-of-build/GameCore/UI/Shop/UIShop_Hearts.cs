/*
 * Sets up two shop buttons that spend currency on hearts: 1 for 20 or 5 for 100. After
 * VerifyPayment approves, the hearts are added, and a pooled "+N" label floats up from the button
 * and fades.
 */
using UnityEngine;
using Galvaro.Tools;
using GameCore.Common.AudioSystem;
using GameCore.Data;

namespace GameCore.UI.Shop
{
	public class UIShop_Hearts : MonoBehaviour
	{
		private const int PriceOne = 20;
		private const int PriceFive = 100;

		private static UIShop_Hearts instValue;
		public static UIShop_Hearts inst
		{
			get
			{
				if (instValue == null)
				{
					instValue = UIShop.instance.GetComponent<UIShop_Hearts>();
				}
				return instValue;
			}
		}

		public Galvaro.Tools.GalvaroSimpleButton btnBuyOne;
		public Galvaro.Tools.GalvaroSimpleButton btnBuyFive;
		public SimpleObjectPool numericAnimation;

		private void Awake()
		{
			InitButton(btnBuyOne, PriceOne, 1);
			InitButton(btnBuyFive, PriceFive, 5);
		}

		private void InitButton(Galvaro.Tools.GalvaroSimpleButton btn, int price, int hearts)
		{
			btn.GetComponentInChildren<UILabel>().text = string.Empty + price;
			// Existing handlers are cleared first, so calling InitButton again does not stack
			// purchases.
			btn.onClick.Clear();
			EventDelegate.Add(btn.onClick, delegate
			{
				AudioManager.Play("menu_click");

				if (StoragePlayerDataOperations.VerifyPayment(price))
				{
					StoragePlayerData.inst.heartEnergy += hearts;

					AudioManager.Play("reward_click");

					GameObject numerator = numericAnimation.GetObject();
					numerator.GetComponent<UILabel>().text = "+" + hearts;
					// Adds the parent's local position to the button's local position to place the
					// label.
					numerator.transform.localPosition = btn.transform.localPosition + btn.transform.parent.localPosition;
					TweenPosition tw1 = numerator.GetComponent<TweenPosition>();
					if (tw1 != null)
					{
						tw1.from = numerator.transform.localPosition + Vector3.up * 50f + Vector3.right * -40f;
						tw1.to = tw1.from + Vector3.up * 250f;
						// Pooled labels are reused, so the hide-on-finish handler is added only
						// the first time a given label is used.
						if (tw1.onFinished.Count == 0)
						{
							EventDelegate.Add(tw1.onFinished, delegate ()
							{
								ReactiveUI.SetActiveSafe(numerator, false);
							});
						}
						GalvaroTweensAnimator.PlayFormStart(tw1);
					}
					TweenAlpha tw2 = numerator.GetComponent<TweenAlpha>();
					if (tw2 != null)
					{
						GalvaroTweensAnimator.PlayFormStart(tw2);
					}
				}
			});
		}
	}
}
