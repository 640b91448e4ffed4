/*
 * Per-character status card showing a portrait, state icon, name, level, death progress and an AI
 * action label in debug builds. Init binds the card to a MoveController and fills it without
 * animation. SwitchState and SwitchManiacState remember the previous state, play a scale pulse and
 * swap the icon halfway through it with Invoke. For survivors, a rise in enum value turns the name
 * red and a return to Normal turns it good again. For the maniac, a click plays at a pitch that
 * depends on the state comparison. The remaining getters map ids and states to sprites and colors.
 */
using GameCore.Common;
using UnityEngine;

namespace GameCore.UI.Map
{
	public class UIMapCharacterStatus : MonoBehaviour
	{
		public UI2DSprite iconPlayer;
		public UI2DSprite icoState;
		public UI2DSprite deathProgress;
		public UILabel playerName;
		public UILabel playerLevel;
		public UILabel aiAction;

		[Header(" == Перечень иконок состояния выживших == ")]
		public Sprite sprIcoNormal;
		public Sprite sprIcoWounded;
		public Sprite sprIcoStunned;
		public Sprite sprIcoLocked;
		public Sprite sprIcoDead;
		public Sprite sprIcoEcaped;
		public Sprite sprIcoDisconnected;

		[Header(" == Перечень иконок состояния маньяка== ")]
		public Sprite sprIcoNormalManiac;
		public Sprite sprIcoBuffManiac;
		public Sprite sprIcoDebuffManiac;

		[Header(" == Tweens == ")]
		public TweenScale ts;
		public TweenColor tc;

		[Header(" == Размеры анимации == ")]
		[SerializeField]
		private float sizeSurvivor = 1.5f;
		[SerializeField]
		private float timeSurvivor = 0.6f;

		[Header(" == Время Анимации == ")]
		[SerializeField]
		private float sizeManiac = 1.7f;
		[SerializeField]
		private float timeManiac = 0.75f;

		[Header(" == Color == ")]
		public Color badColor;
		public Color goodColor;
		public const float darkValuePlayer = 0.15f;
		public const float darkValueAI = 0.3f;

		public NameBubble nameBubble;

		/// <summary>
		/// Enum order serves as severity: a higher value counts as a worse state.
		/// </summary>
		GameCore.Data.PlayerState previousState;
		GameCore.Data.PlayerState currentState;

		GameCore.Common.Game.Controller.MoveController character;
		
		/// <summary>
		/// Disposed at the start of each Init; the AI action binding goes to the player object's
		/// tails instead.
		/// </summary>
		ConnectionCollector tails = new ConnectionCollector();

		bool IsRed;

		public void Init(GameCore.Common.Game.Controller.MoveController ch)
		{
		    tails.Dispose();
			character = ch;
		    // The player's own profile gets a white name; everyone else gets getDarkShade.
		    if (character.playerData.userId == Data.Profile.Inst.value.UserId.value)
		    {
				playerName.text = character.playerData.username;
				playerName.color = Color.white;
			}
		    else
		    {
				playerName.color = getDarkShade;
				playerName.text = character.playerData.username;
			}

			bool isManiac = character.playerData.role == Data.Role.Maniac;
			// The pulse peaks at 1.5 over 0.6s for survivors and 1.7 over 0.75s for the maniac.
			float uniScale = !isManiac ? sizeSurvivor : sizeManiac;
			ts.to = new Vector3(uniScale, uniScale);
			ts.duration = !isManiac ? timeSurvivor : timeManiac;

			// display the ai action
			aiAction.SetActiveSafe(! ActionManager.Instance.isReleaseVersion);
			character.playerObject.aiAction
				.Bind(val =>
				{
					aiAction.text = val;
				}).AddTo(((Data.MapObjects.GameInstance)character.playerObject).tails);

			icoState.sprite2D = sprIcoNormal;
			iconPlayer.sprite2D = GetPlayer(character.playerData.characterId);
			playerLevel.text = character.playerData.level.ToString();
			UpdateState(false);
			UpdateProgress(0);
		}

		public void SwitchState(GameCore.Data.PlayerState newState)
		{
			// Repeating the same state does nothing.
			if (currentState == newState)
			{
				return;
			}
			previousState = currentState;
			currentState = newState;
			UpdateState(true);
		}

		void UpdateState(bool withAnimation)
		{
			Sprite cur = getState(currentState);
			Sprite prev = getState(previousState);

			// Distinct states that share a sprite skip the animation.
			if (cur == prev)
			{
				withAnimation = false;
			}

			// The death progress bar is visible only while Locked.
			deathProgress.gameObject.SetActive(currentState == GameCore.Data.PlayerState.Locked);

			if (withAnimation)
			{
				Galvaro.Tools.GalvaroTweensAnimator.PlayFormStart(ts);

				// The icon swaps at the pulse midpoint, 0.3s for a survivor.
				Invoke("RenewIcon", ts.duration / 2f);

				// Disconnected never counts as worse, even though it compares higher.
				bool isBad = currentState != Data.PlayerState.Disconnected && currentState > previousState;

				if (isBad)
				{
					if (!IsRed)
					{
						// A move to a worse state turns the name red. A move back to Normal is the
						// only way to turn it good again.
						UpdateTextColor(currentState != Data.PlayerState.Normal);
					}
				}
				else
				{
					// Only a return to Normal clears the red name.
					if (IsRed && currentState == Data.PlayerState.Normal)
					{
						UpdateTextColor(false);
					}
				}

				// Locked and any state after it in enum order hide the name bubble.
				if (nameBubble != null && currentState >= GameCore.Data.PlayerState.Locked)
				{
					nameBubble.DisableName();
				}
			}
			else
			{
				icoState.sprite2D = cur;
			}
		}

		void RenewIcon()
		{
			icoState.sprite2D = getState(currentState);
		}

		public void UpdateProgress(float progress)
		{
			deathProgress.fillAmount = progress;
		}

		/// <summary>
		/// True tweens the name from good to bad color and sets IsRed; false does the reverse.
		/// </summary>
		public void UpdateTextColor(bool isBadEvenet)
		{
			if (isBadEvenet)
			{
				tc.from = goodColor;
				tc.to = badColor;

				if (nameBubble != null)
				{
					nameBubble.SetColor(goodColor, badColor);
				}

				IsRed = true;
			}
			else
			{
				tc.from = badColor;
				tc.to = goodColor;

				if (nameBubble != null)
				{
					nameBubble.SetColor(badColor, goodColor);
				}

				IsRed = false;
			}

			Galvaro.Tools. GalvaroTweensAnimator.PlayFormStart(tc);
		}

		ManiacState currentManiacState;
		ManiacState previousManiacState;
		
		public void SwitchManiacState(ManiacState newManiacState)
		{
			if (currentManiacState == newManiacState)
			{
				return;
			}
			previousManiacState = currentManiacState;
			currentManiacState = newManiacState;
			UpdateStateManiac(true);
		}

		void UpdateStateManiac(bool withAnimation)
		{
			Sprite cur = getStateManiac(currentManiacState);
			Sprite prev = getStateManiac(previousManiacState);

			if (cur == prev)
			{
				withAnimation = false;
			}
			
			if (withAnimation)
			{
				Galvaro.Tools. GalvaroTweensAnimator.PlayFormStart(ts);

				Invoke("RenewIconManiac", ts.duration / 2f);

				GameCore.Common.AudioSystem.AudioManager.Play("menu_click");

				bool isBad = currentState > previousState;

				if (isBad)
				{
					// The pitch applies to the source that just played the click: 0.65 for bad and
					// 1.5 otherwise.
					GameCore.Common.AudioSystem.AudioManager.lastUsedSource.pitch = 0.65f;
				}
				else
				{
					GameCore.Common.AudioSystem.AudioManager.lastUsedSource.pitch = 1.5f;
				}
			}
			else
			{
				icoState.sprite2D = cur;
			}
		}

		void RenewIconManiac()
		{
			icoState.sprite2D = getStateManiac(currentManiacState);
		}

		/// <summary>
		/// Non-local characters get (0.7,0.7,0.7,1) and the local player gets (0.85,0.85,0.85,1),
		/// since black contributes only alpha.
		/// </summary>
		public Color getDarkShade
		{
			get
			{
				if(character == null) { return Color.white; }
				
				if (character.playerObject != LevelController.me)
				{
					return ( Color.white * 0.7f + Color.black * darkValueAI );
				}
				else
				{
					return (Color.white * 0.85f + Color.black * darkValuePlayer);
				}
			}
		}

		/// <summary>
		/// Ids 1–6 map to survivor sprites 0–5 and 101–104 to maniac sprites 0–3. Other ids fall
		/// back by range, so 7 gives survivor 0 and 105 gives maniac 0.
		/// </summary>
		public Sprite GetPlayer(int playerId)
		{
			var prefabCollection = ResourceCollection.MainResourcesCollection.inst;

			switch (playerId)
			{
				case 1:
					return prefabCollection.uiMapCharacterStatusSurvivor[0];
				case 2:
					return prefabCollection.uiMapCharacterStatusSurvivor[1];
				case 3:
					return prefabCollection.uiMapCharacterStatusSurvivor[2];
				case 4:
					return prefabCollection.uiMapCharacterStatusSurvivor[3];
				case 5:
					return prefabCollection.uiMapCharacterStatusSurvivor[4];
				case 6:
					return prefabCollection.uiMapCharacterStatusSurvivor[5];
				case 101:
					return prefabCollection.uiMapCharacterStatusManiac[0];
				case 102:
					return prefabCollection.uiMapCharacterStatusManiac[1];
				case 103:
					return prefabCollection.uiMapCharacterStatusManiac[2];
				case 104:
					return prefabCollection.uiMapCharacterStatusManiac[3];
				default:
					if (playerId < 100)
					{
						return prefabCollection.uiMapCharacterStatusSurvivor[0];
					}
					return prefabCollection.uiMapCharacterStatusManiac[0];
			}
		}

		/// <summary>
		/// Unlisted states fall back to the Normal icon.
		/// </summary>
		public Sprite getState(GameCore.Data.PlayerState ps)
		{
			switch (ps)
			{
				case GameCore.Data.PlayerState.Normal:
					{
						return sprIcoNormal;
					}
				case GameCore.Data.PlayerState.Wounded:
					{
						return sprIcoWounded;
					}
				case GameCore.Data.PlayerState.Stunned:
					{
						return sprIcoStunned;
					}
				case GameCore.Data.PlayerState.Locked:
					{
						return sprIcoLocked;
					}
				case GameCore.Data.PlayerState.Dead:
					{
						return sprIcoDead;
					}
				case GameCore.Data.PlayerState.Escaped:
					{
						return sprIcoEcaped;
					}
				case GameCore.Data.PlayerState.Disconnected:
					{
						return sprIcoDisconnected;
					}
				default:
					{
						return sprIcoNormal;
					}
			}
		}

		public Sprite getStateManiac(ManiacState ms)
		{
			switch (ms)
			{
				case ManiacState.Normal:
					{
						return sprIcoNormalManiac;
					}
				case ManiacState.Buff:
					{
						return sprIcoBuffManiac;
					}
				case ManiacState.Debuff:
					{
						return sprIcoDebuffManiac;
					}
				// A disconnected maniac reuses the survivor disconnected icon.
				case ManiacState.Disconnected:
					{
						return getState(GameCore.Data.PlayerState.Disconnected);
					}
				default:
					{
						return sprIcoNormalManiac;
					}
			}
		}
	}
}
