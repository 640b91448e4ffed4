/*
 * Runs the server side of a match: it spawns players, generators, chests, doors, gates and exits,
 * routes player input to actions, and ends the match. Match state lives in static lists and
 * observable counters that every method shares, so the whole class acts as a single match at a
 * time. Init must run before Start, because it collects the scene spawn points that Start and
 * every spawn lookup read. Start wires counter subscriptions into the tails collector and starts
 * two coroutines, and Reset disposes those subscriptions and stops the coroutines. Results go to
 * clients through ActionManager.GameOutput.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Common.Game.Skills;
using GameCore.Data;
using Pathfinding;
using GameCore.Data.MapObjects;
using GameCore.Server.Game.Actions;
using GameCore.Tools;
using GameCore.UI.Common;

namespace GameCore.Server.Game
{
	public class GameLogic  // игровая логика, отвечает за спавн игроков и объектов карты, обработку действий и окончание игры
	{
		/// <summary>
		/// Every spawned player, of either role; survivors and maniacs below hold the same objects
		/// split by role.
		/// </summary>
		public static List<PlayerObject> players = new List<PlayerObject>();
		public static List<PlayerObject> survivors = new List<PlayerObject>();
		public static List<PlayerObject> maniacs = new List<PlayerObject>();
		/// <summary>
		/// Every placed map object; the generators, chests, doors, gates and exits lists each hold
		/// a subset of it.
		/// </summary>
		public static List<MapObject> objects = new List<MapObject>();
		public static List<Generator> generators = new List<Generator>();
		public static List<Chest> chests = new List<Chest>();
		public static List<Door> doors = new List<Door>();
		public static List<Gate> gates = new List<Gate>();
		public static List<Exit> exits = new List<Exit>();
		public static List<DropObject> drops = new List<DropObject>();
		public static GameRandom random = new GameRandom();
		private static List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
		private static List<Coroutine> pendingCoroutines = new List<Coroutine>();
		/// <summary>
		/// Survivor outcome counters, each kept by the +1/-1 listeners that InitSurvivor attaches
		/// to every survivor's flags.
		/// </summary>
		public static Cell<int> woundedSurvivors = new Cell<int>();
		public static Cell<int> deadSurvivors = new Cell<int>();
		public static Cell<int> escapedSurvivors = new Cell<int>();
		/// <summary>
		/// generatorsRepaired drives generatorsLeft, and generatorsLeft reaching zero turns powerOn
		/// on; all three are wired in Start.
		/// </summary>
		public static Cell<int> generatorsRepaired = new Cell<int>();
		public static Cell<int> generatorsLeft = new Cell<int>();
		public static Cell<bool> powerOn = new Cell<bool>();
		
		/// <summary>
		/// Collects every subscription made in Start and InitSurvivor so that Reset can dispose
		/// them all at once.
		/// </summary>
		private static ConnectionCollector tails = new ConnectionCollector();
		public static LevelData levelData;
		public static SpawnPoint maniacSpawn;
		public static GameTimer gameTimer;
		/// <summary>
		/// Chest roll thresholds: a roll up to 0.7 gives gold, up to 0.8 gives a heart, and
		/// anything above gives an item.
		/// </summary>
		public const float chanceToDropGold = 0.7f;
		public const float chanceToDropHeart = 0.1f;
		public const int minDropGold = 2;
		public const int maxDropGold = 10;
		public const int chestsCount = 6;
		public const int additionalGeneratorsCount = 2;
		/// <summary>
		/// Both are in seconds and are counted down by DropUpdate in steps of 0.15.
		/// </summary>
		private const float dropAppearTime = 0.3f;
		private const float dropRemoveTime = 20f;
		
		public static void KillAllBots(PlayerState st) // переводим всех ботов-выживших в заданное состояние
		{
			// Only AI survivors are affected; human survivors and maniacs are left as they are.
			for (int i = 0; i < players.Count; i++)
			{
				if(players[i].state.ai && players[i].state.role == Role.Survivor)
				{
					// To hang a survivor the state goes to Stunned, the heal calculation is reset,
					// and then the state goes to Locked, before the survivor is moved to a random
					// cage point.
					if(st == PlayerState.Locked)
					{
						ActionManager.Do(players[i], ActionManager.PlayerAction.SetState, PlayerState.Stunned);
						players[i].ResetCalculationHeal();
                        ActionManager.Do(players[i], ActionManager.PlayerAction.SetState, PlayerState.Locked);
						SpawnPoint sp = GameLogic.GetRandomSpawnPoint(SpawnType.Cage, true);
						ActionManager.Do(players[i], ActionManager.PlayerAction.Hang, sp);
					}
					else
					{
						ActionManager.Do(players[i], ActionManager.PlayerAction.SetState, st);
					}
				}
			}
		}
		
		
		public static void KillOurChar(bool isDamaged) // выходим из игры свой чар
		{
			for (int i = 0; i < players.Count; i++)
			{
				// Acts on non-AI survivors only; isDamaged picks wounding instead of hanging in a
				// cage.
				if(players[i].state.ai == false && players[i].state.role == Role.Survivor)
				{
					if(isDamaged)
					{
						ActionManager.Do(players[i], ActionManager.PlayerAction.SetState, GameCore.Data.PlayerState.Wounded);
					}
					else
					{
						ActionManager.Do(players[i], ActionManager.PlayerAction.SetState, PlayerState.Stunned);
						players[i].ResetCalculationHeal();
                        ActionManager.Do(players[i], ActionManager.PlayerAction.SetState, PlayerState.Locked);
						SpawnPoint sp = GameLogic.GetRandomSpawnPoint(SpawnType.Cage, true);
						ActionManager.Do(players[i], ActionManager.PlayerAction.Hang, sp);
					}
				}
			}
		}
		
		public static void FreeAllBots() // все выжившие сбегают
		{
			// Unlike KillAllBots, this has no AI check, so human survivors escape as well.
			for (int i = 0; i < players.Count; i++)
			{
				if(players[i].state.role == Role.Survivor)
				{
					ActionManager.Do(players[i], ActionManager.PlayerAction.SetState, PlayerState.Escaped);
				}
			}
		}
		
		public static void Init(LevelData level)
		{
			levelData = level;
			// Spawn points are collected once per level here and kept across matches; Start only
			// clears their ignore flags.
			spawnPoints = GameObject.FindObjectsOfType<SpawnPoint>().ToList();
			gameTimer = new GameTimer();
			CharactersStorage.Init();
			CharactersStorage.Load();
		}
		
		public static void Start(List<UserData> users)
		{
			spawnPoints.ForEach(sp => sp.ignore = false); // сбрасываем занятость точек спавна чтоб выбирать снова

			// It is called with ignore left false, so the occupied flag is not checked and this
			// point is not marked taken.
			maniacSpawn = GetRandomSpawnPoint(SpawnType.Maniac); // рандом точки спавна маньяка

			// обнуляем счетчики итоговые
			woundedSurvivors.value = 0;
			deadSurvivors.value = 0;
			escapedSurvivors.value = 0;
			users.ForEach(InitPlayer); // спавним игроков
			// Skills and items are set up only after every user exists; AI players are skipped
			// inside the method.
			players.ForEach(InitPlayerSkillsAndItems);

			powerOn.value = false;
			generatorsRepaired.value = 0;
			// While power is off, generatorsLeft is survivors minus repairs. With 4 survivors and
			// 2 repairs it is 2. Once powerOn is true it is no longer updated.
			generatorsRepaired.Bind(val => { if(powerOn.value == false){ generatorsLeft.value = survivors.Count - val; } }).AddTo(tails); // подписались на изменения счетчика починек

			// Places survivors.Count + 2 generators, so 4 survivors give 6. The repaired flag
			// feeds GeneratorUpdate, and repair progress is relayed to clients.
			InitObjectsSpreaded(SpawnType.Generator, sp => { // размещение генераторов
				Generator gen = new Generator();
				gen.Init();
				
				gen.spawnPoint = sp;
				objects.Add(gen);
				generators.Add(gen);
				gen.repaired.ListenUpdates(GeneratorUpdate).AddTo(tails); // подписались на изменения счетчика починек
				gen.repairProgress.ListenUpdates(val =>
				{
					ActionManager.Do(gen, ActionManager.PlayerAction.Repair, val);
				}).AddTo(tails);
			}, survivors.Count + additionalGeneratorsCount);

			InitObjectsSpreaded(SpawnType.Chest, sp =>
			{ // размещение сундуков
				Chest ch = new Chest();
				
				ch.spawnPoint = sp;
				// Example: a roll of 0.75 fails the gold test, passes 0.7 + 0.1, and gives a
				// heart.
				float rv = Random.value;
				if(rv <= chanceToDropGold)
                {
                    ch.gold = NGUITools.RandomRange(minDropGold, maxDropGold);
                }
                else if(rv <= chanceToDropGold + chanceToDropHeart)
                {
                    ch.heart = 1;
                }
                else
                {
                    ch.item = ItemFactory.CreateItem(CharactersStorage.GetRandomItem());
                }
				objects.Add(ch);
				chests.Add(ch);

				ch.unlockProgress.ListenUpdates(val => // подписались на изменения состояния взлома
                {
                    // A chest with nothing left in it ignores further progress updates.
                    if(ch.item == null && ch.gold == 0 && ch.heart == 0)
                    {
                        return;
                    }
                    ActionManager.Do(ch, ActionManager.PlayerAction.Unlock, val);
                    if(ch.opened)
                    {
                        if(ch.item != null)
                        {
                            // An item takes priority; gold and a heart are only dropped when the
                            // chest has no item.
                            DropItem(ch.item, ch.GetPosition(), ch.spawnPoint);
                        }
                        else
                        {
                            DropNotBaseItem(ch.gold, ch.heart, ch.GetPosition(), ch.spawnPoint);
                        }
                        // The whole content is cleared after opening, so the empty check above
                        // stops later updates from dropping it again.
                        ch.item = null;
                        ch.gold = 0;
                        ch.heart = 0;
                    }
                }).AddTo(tails);
				
			}, chestsCount);

			// No amount is passed, so a door, gate or exit is created on every point of that type.
			InitObjects(SpawnType.Door, sp => { // сгенерили двери
				Door door = new Door();
				
				door.spawnPoint = sp;
				objects.Add(door);
				doors.Add(door);
			});
			InitObjects(SpawnType.Gate, sp =>
			{ // ворота
				Gate gate = new Gate();
				gate.Init();

				gate.spawnPoint = sp;
				objects.Add(gate);
				gates.Add(gate);
			});
			InitObjects(SpawnType.Exit, sp =>
			{ // выходы
				Exit exit = new Exit();
				
				exit.spawnPoint = sp;
				objects.Add(exit);
				exits.Add(exit);
			});

			ActionManager.GameOutput(ActionManager.GameAction.Start, objects); // передаем на клиента созданные объекты на старт


			// The match is lost once deaths reach the survivor count. Example: with 3 survivors,
			// the third death calls Quit(false, false).
			deadSurvivors.Bind(val => { // подписались на изменения счетчика смертей
				if(val >= survivors.Count)
				{
					Quit(false, false);
				}
			}).AddTo(tails);

			// Escapes reach the survivor count, and Quit is called with win set to true.
			escapedSurvivors.Bind(val => { // подписались на изменения счетчика побегов
				if(val >= survivors.Count)
				{
					Quit(false, true);
				}
			}).AddTo(tails);

			generatorsLeft.Bind(val => { // если осталось нод 0 то вкл рубильник
				if(val <= 0)
				{
					powerOn.value = true;
				}
			}).AddTo(tails);

			
			gameTimer.Start();
			// Both loops are tracked through AddCoroutine so that Reset can stop them.
			AddCoroutine(Update()); // запускаем апдейт логики после момента старта
			AddCoroutine(UpdateFear());
		}
		
		private static void InitObjects(SpawnType type, System.Action<SpawnPoint> init, int amount = 0) // спавнит объекты на точках спавна, лишние точки скрывает
		{
			List<SpawnPoint> sps = spawnPoints.Where(sp => sp.type == type).ToList();
			// With a positive amount, random extra points are hidden until amount remain: 5 points
			// and amount 3 hide 2. An amount of 0 keeps every point.
			while(amount > 0 && sps.Count > amount)
			{
				var s = sps.Random();
				s.hidden = true;
				sps.Remove(s);
			} // если мы строго определили количество объектов

			sps.ForEach(init); // метод инициализации объекта точки присваиваем в экшн спавн поинтов
		}
		
		private static void InitObjectsSpreaded(SpawnType type, System.Action<SpawnPoint> init, int amount = 0) // спавнит объекты разбросанно по карте 
		{
			List<SpawnPoint> sps = spawnPoints.Where(sp => sp.type == type).ToList();
			
			// The choice of points is left to Generator.InitObjectsSpreaded; init runs on whatever
			// list it returns.
			sps = Generator.InitObjectsSpreaded(sps, amount);

			sps.ForEach(init);
		}
		
		private static void InitPlayer(UserData user) // инциализировали игрока
		{
			int characterId = 0;

			PlayerData data = new PlayerData();
			data.username = user.username;
			data.ai = user.ai;
			data.aiRole = user.aiRole;
			data.aiLevel = user.aiLevel;
			
			characterId = user.characterId;
			
			// The same characterId indexes both the stored character dictionary and
			// CharactersStorage.Characters, so it must exist in both.
			data.character = StoragePlayerData.inst.dictionaryCharacters[characterId];
			
			PlayerObject player = new PlayerObject();
			player.state = data;
			player.data = CharactersStorage.Characters[characterId];
			player.Init();
			
			switch (user.role)
			{
            	case Role.Survivor:
            	    InitSurvivor (player);
            	    break;
            	case Role.Maniac:
            	    InitManiac (player);
            	    break;
			}

			players.Add(player);
			// Spawning happens after the player is in the role lists, because ProcessSpawn picks
			// the spawn type from the role.
			ProcessSpawn(player);
		}

		private static void InitSurvivor(PlayerObject player)
		{
			survivors.Add(player);

			// Each survivor gets three item slots; SaveItemsToInventory writes slot i back to
			// itemSlots[i].
			for(int i = 0; i < 3; ++i)
			{
				player.slots.Add(new Cell<BaseItem>());
			}
			// Each flag change moves the shared counter by one: true adds 1 and false takes 1
			// away, so a revived survivor is uncounted.
			player.state.isDead.ListenUpdates(val => deadSurvivors.value += val ? 1 : -1).AddTo(tails); // подписались на изменения установки смерти у игрока
			player.state.isWounded.ListenUpdates(val => woundedSurvivors.value += val ? 1 : -1).AddTo(tails);
			player.state.isEscaped.ListenUpdates(val => escapedSurvivors.value += val ? 1 : -1).AddTo(tails);
		}

		private static void InitManiac(PlayerObject player)
		{
			maniacs.Add(player);
			EffectProcessor.ApplyEffect(player, new BloodRageEffect(player));
		}

		private static void InitPlayerSkillsAndItems(PlayerObject player)
        {
            if(player.state.ai)
            {
                return;
            }

            // Each skill slot value indexes the character's skill list; a negative value marks an
            // empty slot.
            player.state.character.skillSlots.ToList().ForEach(skillSlot =>
            {
                if(skillSlot < 0)
                {
                    return;
                }
                int skillId =CharactersStorage.Characters[player.state.character.id].skills[skillSlot].id;
                int skillLevel = player.state.character.skillLevels[skillSlot];
                SkillData skillData = CharactersStorage.Skills[skillId];
                BaseSkill skill = SkillFactory.CreateSkill(skillData, skillLevel);

                skill.Activate(player);
                player.skills.Add(skill);
            });

            for(int i = 0; i < player.state.character.itemSlots.Length; ++i)
            {
                string slot = player.state.character.itemSlots[i];
                if(slot == null)
                {
                    continue;
                }
                ItemData itemData = CharactersStorage.Items[slot];
                BaseItem item = ItemFactory.CreateItem(itemData);
                ItemProcessor.AddItem(player, item);
                // The slot is emptied once the item is on the player, so the stored inventory no
                // longer holds it until SaveItemsToInventory writes it back.
                player.state.character.itemSlots[i] = null;
            }
        }

        public static void SaveItemsToInventory(PlayerObject player)
        {
            if(player.state.ai)
            {
                return;
            }

            // Empty cells are skipped, so they leave the existing itemSlots entry unchanged;
            // filled cells store the item's id.
            for(int i = 0; i < player.slots.Count; ++i)
            {
                if(player.slots[i] == null)
                {
                    continue;
                }
                if(player.slots[i].value == null)
                {
                    continue;
                }
                player.state.character.itemSlots[i] = player.slots[i].value.item.id;
            }
        }
		
		public static void Input(ActionManager.GameAction action, params object[] parameters) // поймали клик выхода
		{
			switch (action)
			{
			case ActionManager.GameAction.Quit:
			        // A client quit is forced and never counts as a win.
			        Quit(true, false);
			    break;
			}
		}
		
		public static void Input(PlayerObject player, ActionManager.PlayerAction action, params object[] parameters) // обработка клика
		{
			switch (action)
			{
				case ActionManager.PlayerAction.UseItem: // использование предмета
					BaseItem item = (BaseItem)parameters[0];
					
					item.Trigger();
				break;
				
				case ActionManager.PlayerAction.UseAbility: // использование способности
					// Any ability still busy is cancelled first, so a manual use never runs
					// alongside another ability.
					BaseAbility currentAbility = player.abilities.FirstOrDefault(val => val.busy);
					if(currentAbility != null)
					{
						currentAbility.Cancel();
					}
					BaseAbility ability = (BaseAbility)parameters [0];

					ability.Analyze (manual: true); // для маньяка по нажатию запускается комплексный анализ пригодности способности
				break;
					
				case ActionManager.PlayerAction.SetAbilityAutocast: // переключение автокаста
					BaseAbility ability2 = (BaseAbility)parameters [0];
					
					ability2.isActiveAutocast = ! ability2.isActiveAutocast; // переключаем автоматическое использование способности
				break;
				
				case ActionManager.PlayerAction.DropItem: // бросок предмета
					BaseItem item3 = (BaseItem)parameters[0];
					item3.Cancel ();
					item3.Remove ();
					DropItem(item3, player.GetPosition());
					// First throws when no slot holds the item, so the item must come from one of
					// this player's slots.
					Cell<BaseItem> slot = player.slots.First(cell => cell.value == item3);
					slot.value = null;
				break;
			}
		}

		public static void Input(PlayerObject player, IMapObject target, ActionManager.PlayerAction action, params object[] parameters)
		{
			switch (action)
			{
			case ActionManager.PlayerAction.Damage:
					AddCoroutine(DamageAction.Process(player, (PlayerObject)target, (bool)parameters[0]));
			break;
			}
		}

		public static void DropItem(BaseItem item, Point position, SpawnPoint sp = null)
		{
			DropObject dropObject = new DropObject();
			dropObject.position = position;
			if (sp != null)
			{
				// Chest drops land on the spawn point's randomPoint. Otherwise a random direction
				// at distance 1.2 is retried until a visibility raycast from the origin to the
				// landing spot passes.
				dropObject.move = sp.randomPoint;
			}
			else
			{
				bool visibleDrop = false;
				while(!visibleDrop)
				{
					int randomAngle = random.GetRandomFromRange(360);
					dropObject.move = Point.FromAngle(randomAngle) * 1.2f;
					if (GeomUtils.VisibilityRaycast(dropObject.position, dropObject.GetPosition(), -1))
					{
						visibleDrop = true;
					}
				}
			}  
			dropObject.item = item;
			dropObject.appear = dropAppearTime;
			dropObject.removeByTimer = dropRemoveTime;
			drops.Add(dropObject);
			
			ActionManager.GameOutput(ActionManager.GameAction.Drop, dropObject);
		}

		public static void DropNotBaseItem(int gold, int heart, Point position, SpawnPoint sp = null)
		{
			DropObject dropObject = new DropObject();
			dropObject.position = position;
			if(sp != null)
			{
				dropObject.move = sp.randomPoint;
			}
			else
			{
				bool visibleDrop = false;
				while(!visibleDrop)
				{
					int randomAngle = random.GetRandomFromRange(360);
					dropObject.move = Point.FromAngle(randomAngle) * 1.2f;
					if(GeomUtils.VisibilityRaycast(dropObject.position, dropObject.GetPosition(), -1))
					{
						visibleDrop = true;
					}
				}
			}  
			// The same placement as DropItem, but the drop carries gold and heart counts and no
			// item.
			dropObject.item = null;
			dropObject.goldCount = gold;
			dropObject.heartCount = heart;
			dropObject.appear = dropAppearTime;
			dropObject.removeByTimer = dropRemoveTime;
			drops.Add(dropObject);
			
			ActionManager.GameOutput(ActionManager.GameAction.Drop, dropObject);
		}

		static IEnumerator Update() // апдейт логики с шагом 0.15 сек
		{
			var timeStep = 0.15f;
			while(true)
			{
				// Each tick runs in this order: step visibility, auto actions, visibility, drop
				// timers, generators, and heal saving.
				levelData.steps.CheckVisibility(); // проверка видимости шагов
				players.ForEach(val => CheckPlayerAutoActions(val, timeStep)); // чек автоматических действий
				players.ForEach(UpdateVisibility); // обновление видимости
				drops.ForEach(val => DropUpdate(val, timeStep)); // обновление таймеров выпавших предметов
				generators.ForEach(val => val.GeneratorUpdate(timeStep)); // обновление генераторов
				players.ForEach(val => val.PlayerHealSaveUpdate()); // обновление лечения игроков
				yield return new WaitForSeconds (timeStep);
			}
		}

		static IEnumerator UpdateFear()
		{
			while(true)
			{
				maniacs.ForEach(maniac =>
				{
					// Targets and callbacks are built in the same survivor order, so each callback
					// writes the fear of its own survivor.
					Vector3[] targets = survivors.Select(surv => GeomUtils.HeightRaycast(surv.GetPosition())).ToArray();
					// Fear is 1 minus the path length divided by 50, clamped. A 20-unit path gives
					// 0.6, and 50 or more gives 0. With several maniacs, the last path to finish
					// sets the value.
					OnPathDelegate[] func = survivors.Select(surv => new OnPathDelegate(p => surv.state.fear.value = 1f - Mathf.Clamp(p.GetTotalLength() / 50f, 0, 1))).ToArray();
					MultiTargetPath multiTargetPath = MultiTargetPath.Construct(GeomUtils.HeightRaycast(maniac.GetPosition()), targets, func, null);
					AstarPath.StartPath(multiTargetPath, false); // вычисляется длина пути до каждого выжившего от маньяка
				});
				yield return new WaitForSeconds(1f);
			}
		}
		
		public static void Reset() // функция рестарта
		{
			// Spawn points and the outcome counters are not cleared here; Start resets the points'
			// flags and sets the counters.
			players.Clear();
			survivors.Clear();
			maniacs.Clear();
			objects.Clear();
			generators.Clear();
			doors.Clear();
			chests.Clear();
			gates.Clear();
			exits.Clear();
			drops.Clear();
			
			gameTimer.Stop();
			gameTimer.Reset();
			// Subscriptions are disposed before the coroutines stop, so old listeners cannot react
			// to anything a later Start changes.
			tails.Dispose();
			ClearPendingCoroutines();
		}
		
		public static float lastQuitAction = 0f;

		public static void Quit(bool force, bool win) // функция выхода из игры со всей обработкой
		{
			// Nothing is sent while the level is already finalizing.
			if(Level.gameFinalization)
			{
				return;
			}
			// Calls within 0.25 real-time seconds of the last accepted one are dropped. This
			// covers the death and escape listeners firing alongside a client quit.
			if(Time.realtimeSinceStartup - lastQuitAction < 0.25f)
			{
				return;
			}
			UIDialogs.inst.ForcedFinish();
			lastQuitAction = Time.realtimeSinceStartup;
			ActionManager.GameOutput(ActionManager.GameAction.End, force, win);
		}
		
		private static void GeneratorUpdate(bool value) // работа генератора
		{
			// Repairing a generator adds one and un-repairing it takes one away, which feeds the
			// generatorsLeft formula set up in Start.
			generatorsRepaired.value += value ? 1 : -1;
		}
		
		private static void DropUpdate(DropObject target, float timeStep)
		{
			// appear keeps counting below zero; nothing here clamps it.
			target.appear -= timeStep; // отсчет появления предмета
			if (target.removeByTimer > 0) // если предмет исчезает по таймеру
			{
				target.removeByTimer -= timeStep; // отсчитываем время до исчезновения
				// It is reported only once: after the timer reaches zero, the > 0 check fails on
				// every later tick. With 20 s and 0.15 steps, this happens on tick 134. The drop
				// stays in the drops list.
				if (target.removeByTimer <= 0) // время вышло - сообщаем об исчезновении
				{
					ActionManager.GameOutput(ActionManager.GameAction.DropDisappeared, target);
				}
			}
		}

		private static void CheckPlayerAutoActions(PlayerObject player, float timeStep) // проверка автоматических действий игрока
		{
			// Players count as ready only after ProcessSpawn, so nothing runs for a player before
			// they spawn.
			if(!player.ready)
			{
				return;
			}
			switch (player.state.role)
			{
                case Role.Survivor: // выживший
                    CheckSurvivorActions(player, timeStep);
                    break;
                case Role.Maniac: // маньяк
                    CheckManiacActions(player, timeStep);
                break;
			}
			// Abilities are analyzed for both roles after the role step, and movement-bound
			// abilities are cancelled if their carrier moved.
			player.abilities.ForEach(AnalyzeAbility);
		}
		
		private static void AnalyzeAbility(BaseAbility ability) // анализ использования способности на ходу
		{
			ability.Analyze (); // анализ выбора использования способности на ходу
			if(!ability.allowMovement && ability.carrier.moved.value) // отменяем, если способность не позволяет двигаться
			{
				ability.Cancel();
			}
		}

		private static void CheckSurvivorActions(PlayerObject player, float timeStep) // проверка действий выжившего
		{
			// An escaped survivor skips every step below, including player.Step and idle handling.
			if(player.state.state.value == PlayerState.Escaped) // сбежавший больше не обрабатывается
			{
				return;
			}
			HealAction.Step(player); // апдейт действий лечения
			FreeAction.Step(player); // апдейт действий свободы
			DeathAction.Step(player, timeStep); // апдейт действий смерти
			ScreamAction.Step(player, timeStep); // апдейт действий крика
			EscapeAction.Step(player); // апдейт действия побега
			
			// The true flag is passed for survivors and false for maniacs in CheckManiacActions.
			player.Step(timeStep, true);
			if(!player.isBusy) // проверка действий при простое
            {
                IdleAction.Process(player); // запускаем действие простоя
            }
		}

		private static void CheckManiacActions(PlayerObject player, float timeStep) // проверка действий маньяка
		{
			player.Step(timeStep, false);
			if(!player.isBusy)
			{
				IdleAction.Process(player);
			}
		}

		private static void UpdateVisibility(PlayerObject player) // обновление видимости игроков, объектов, предметов и шагов
		{
			// A player always sees themself. Other players are blocked by walls, doors,
			// transparent doors and obstacles, objects and drops use the default check, and
			// footsteps are blocked only by walls and doors.
			players.ForEach(pl => player.SetVisible(pl, player == pl || GeomUtils.IsTargetVisible(player, pl, player.data.visionDistance, "Walls", "Doors", "DoorsTransparent", "Obstacles")));
			objects.ForEach(obj => player.SetVisible(obj, GeomUtils.IsTargetVisible(player, obj, player.data.visionDistance)));
			drops.ForEach(drop => player.SetVisible(drop, GeomUtils.IsTargetVisible(player, drop, player.data.visionDistance)));
			player.steps.ForEach(step => player.SetVisible(step, GeomUtils.IsTargetVisible(player, step, player.data.visionDistance, "Walls", "Doors")));
		}

		public static DropObject GetNearestDrop(Point from) // получает первый предмет в радиусе 10
		{
			// Returns the first drop in list order that is closer than 10 units, which is not
			// always the closest one.
			for(int i = 0; i < drops.Count; ++i)
			{
				DropObject drop = drops[i];
				if(drop.GetPosition().Distance(from) < 10f)
				{
					return drop;
				}
			}
			return null;
		}

		public static SpawnPoint GetRandomSpawnPoint(SpawnType type, bool ignore = false) // выбираем рандомную точку спавна к объекту
		{
			// With ignore true, only points not yet marked as taken are candidates. With false,
			// every point of the type is a candidate.
			return spawnPoints.Where(sp => sp.type == type && (ignore == false || sp.ignore == false)).ToList().Random();
		}
		
		private static void AddCoroutine(IEnumerator enumerator)
		{
			// Coroutines run on the ActionManager instance, and the handle is kept so
			// ClearPendingCoroutines can stop it.
			Coroutine coroutine = ActionManager.Instance.StartCoroutine(enumerator);
			pendingCoroutines.Add(coroutine);
		}
		
		private static void ClearPendingCoroutines()
		{
			while(pendingCoroutines.Count > 0)
			{
				Coroutine crtn = pendingCoroutines.First();
				if(crtn != null)
				{
					ActionManager.Instance.StopCoroutine(crtn);
				}
				// Null handles are removed without a stop call, so the loop always empties the
				// list.
				pendingCoroutines.Remove(crtn);
			}
		}

		private static void ProcessSpawn(PlayerObject player)
		{
			player.state.state.value = PlayerState.Normal;
			player.state.activity.value = PlayerActivity.Idle;

			SpawnPoint sp = GetRandomSpawnPoint(player.state.role == Role.Survivor ? SpawnType.Survivor : SpawnType.Maniac, true);
			// Marking the point as taken keeps later players from spawning on the same point,
			// because GetRandomSpawnPoint is called with true.
			sp.ignore = true;
			player.state.position.value = sp.position;
			// ready is set only after the position is assigned, which lets the update loop start
			// processing this player.
			player.ready = true;
			ActionManager.GameOutput(ActionManager.GameAction.Spawn, player);
		}
	}
}
