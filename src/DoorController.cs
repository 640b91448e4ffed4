/*
 * Drives a door's scene view from its Door model. Assigning the model fills spawn anchors and the
 * hit count. It then reacts to hits with a short physics wobble, dust and a sound, and to breaking
 * with an impulse that knocks the door loose. Open and close states run a rotation tween whose
 * direction depends on which side the opener stands. Start adds a kinematic Rigidbody, finds the
 * collider, registers the door by spawn instance id and sets up transparency over child renderers.
 * The hit and break handlers use rigidBody and collider, so they need Start to have run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.UI.Prefab;
using GameCore.Tools.Physic;
using DigitalRuby.PyroParticles;
using GameCore.Common.AudioSystem;
using GameCore.Common.Game;
using GameCore.Common.Game.Objects;
using GameCore.Data.MapObjects;
using GameCore.Data;
using GameCore.Tools;
using Galvaro.Tools;
using ZergRush.ReactiveUI;

[RequireComponent(typeof (Collider))]
public class DoorController : MonoBehaviour, IMapObjectController
{
	private static System.Diagnostics.Stopwatch sw;
	static DoorController()
	{
        sw = new System.Diagnostics.Stopwatch();
        sw.Start();
	}

    public static Dictionary<string, DoorController> doors = new Dictionary<string, DoorController>();
    public DoorType type;

    /// <summary>
    /// The default of 3 is copied into the model both when the door is assigned and in
    /// ExportPrepare.
    /// </summary>
    public int hits = 3;
	private bool _broken;
	private Door _door;
	public new Collider collider { get; private set; }

    public TweenRotation openTween;
    public SpawnPoint    spawnPoint;

	/// <summary>
	/// Cleared when the door opens, and set again only when the close tween finishes in the Start
	/// callback.
	/// </summary>
	bool closedAndCollides = true;
	Rigidbody rigidBody;

    public Door door {
        set {
            _door = value;

            _door.spawnPoint = spawnPoint.spawnData;
            _door.spawnPoint.anchorsRaw = new List<float>();

            var points = gameObject.GetComponentsInChildren<AnchorPoint>();
            foreach (var point in points)
            {
                var p = point.position;
                _door.spawnPoint.anchorsRaw.Add(p.x);
                _door.spawnPoint.anchorsRaw.Add(p.y);
            }

            _door.hits = hits;
            _door.hitStream.Listen(val =>
            {
 				// A door that is not broken turns non-kinematic briefly; EnableKinematic refreezes
 				// it after 0.2 s unless it broke in the meantime.
 				if (!_broken)				
				{
					rigidBody.isKinematic = false;					
					
					float dirX, dirY;
					// This is the 2D vector from the door to the hit position; the particle maps
					// it to 3D as (x, 0, -y).
					dirX = val.position.value.x - _door.Position.value.x;
					dirY = val.position.value.y - _door.Position.value.y;
					
					collider.enabled = true;
					Invoke ("EnableKinematic", 0.2f);
					
					InitParticle (new Vector3 (dirX, 0, -dirY));
					
					var rot = gameObject.transform.rotation;
					// Each rotation component moves by a random amount in [-0.025, 0.025) on every
					// hit, which gives a small shake.
					rot.x += (UnityEngine.Random.value - 0.5f) * 0.05f;
					rot.y += (UnityEngine.Random.value - 0.5f) * 0.05f;
					rot.z += (UnityEngine.Random.value - 0.5f) * 0.05f;
					gameObject.transform.rotation = rot;
				}
                // The format "G" uses the DoorType member name, so each door type needs its own
                // door_<type>_hit clip.
                AudioManager.PlayIn3D(string.Format("door_{0}_hit", type.ToString("G")), transform);                
            }).AddTo(_door.tails);

            _door.brokenStream.Listen(direction =>
            {
                // Setting _broken first stops later hits from wobbling the door and keeps
                // EnableKinematic from refreezing it.
                _broken = true;
                rigidBody.isKinematic = false;
                var dir = Point.FromAngle(direction);
                // The break angle becomes a direction of length 8, which is applied as an impulse
                // at the collider's centre.
                dir.SetLength(8);
                
                rigidBody.AddForceAtPosition(GeomUtils.Convert2DToTopDown(dir), collider.bounds.center, ForceMode.Impulse);
				InitParticle (-GeomUtils.Convert2DToTopDown(dir));
				collider.enabled = false;
				// The collider moves to the BrokenDoors layer and is re-enabled after 0.2 s by
				// EnableCollider.
				collider.gameObject.layer = LayerMask.NameToLayer("BrokenDoors");
				Invoke ("EnableCollider", 0.2f);
                AudioManager.PlayIn3D(string.Format("door_{0}_out", type.ToString("G")), transform);
            }).AddTo(_door.tails);

            _door.opened.Bind(opened =>
            {
                if (opened)
                {
					// Opening uses the level's full door time, and closing uses 30% of it.
					openTween.duration = LevelController.instance.levelData.doorOpenTime;
                    closedAndCollides = false;
                    // The open sound plays only when the tween is not already active.
                    if (!openTween.isActiveAndEnabled)
                    {
                        AudioManager.PlayIn3D(string.Format("door_{0}_open", type.ToString("G")), transform);
                    }
                    var doorPositionXZ = GeomUtils.ConvertTopDownTo2D(openTween.transform.position);
                    var doorPositionXZtoPlayerPosXZ = _door.Position.value - doorPositionXZ;
					var playerPositionXZ = LevelController.GetMoveController(_door.opener.value).playerObject.position.value;
                    var doorPosXZtoPlayerPositionXZ = playerPositionXZ - doorPositionXZ;
                    // This is the 2D cross product of (door model position minus pivot) and
                    // (opener position minus pivot); its sign tells which side the opener is on.
                    // For example, (1,0) and (0,1) give s = 1, so the door turns -90.
                    var s = doorPositionXZtoPlayerPosXZ.x * doorPosXZtoPlayerPositionXZ.y - doorPositionXZtoPlayerPosXZ.y * doorPosXZtoPlayerPositionXZ.x;
                    var scale = transform.localScale;

	                // A negative y scale mirrors the door, so the side test is flipped.
	                if (scale.y < 0)
		                s *= -1;
					
					var parentScale = gameObject.transform.localScale;
	                // The sign of this transform's x*z scale flips the swing for a mirrored door.
	                // For example, scale (-1,1,1) gives -1, which turns -90 into +90.
	                float sign = Math.Sign(parentScale.x * parentScale.z);

                    openTween.to.y = openTween.from.y + (s < 0 ? 90 : -90) * sign;
                    openTween.PlayForward();
                }
                else
                {
					openTween.duration = LevelController.instance.levelData.doorOpenTime * 0.3f;
					// The tween is disabled before PlayReverse, and the onFinished callback in
					// Start restores collision once the door is closed.
					openTween.enabled = false;
                    openTween.PlayReverse();
                }
            }).AddTo(_door.tails);

            // A door already destructed when the model is assigned is hidden immediately.
            if (_door.destructed.value)
            {
                gameObject.SetActiveSafe(false);
            }
        }
    }

	void OnCollisionEnter(Collision col){
		if (_broken) {
			// Collision sounds play only after the door has broken loose.
			AudioManager.PlayIn3D(string.Format("door_{0}_crash", type.ToString("G")), transform);
		}
	}

	private IEnumerator CheckVelocity(){
		yield return new WaitForSeconds (0.25f);

		while (rigidBody.velocity != Vector3.zero) {
			yield return new WaitForSeconds (0.1f);
		}
		DisablePhysics ();

		yield return null;
	}

	private GameObject InitParticle(Vector3 dir){
		var go = PrefabObject.InstantiatePrefab ("effect_Dust");
		go.transform.position = this.transform.position;
		// The door's x/z position is shifted by -dir to get the point the dust effect is turned
		// toward.
		Vector3 newPos = new Vector3 (go.transform.position.x - dir.x, go.transform.position.y, go.transform.position.z - dir.z);
		go.transform.LookAt (go.transform.InverseTransformDirection (newPos));
		go.SetActiveSafe (true);

		return go;
	}

	private void EnableCollider(){
		collider.enabled = true;
	}

	private void EnableKinematic(){
		// A broken door stays non-kinematic so it keeps falling and sliding.
		if (_broken)
			return;
		
		rigidBody.isKinematic = true;
	}

	void Start()
	{
        // onFinished runs for both forward and reverse playback. It does nothing if the model is
        // gone or the level is disposing, and otherwise acts only when the door is closed.
        EventDelegate.Add(openTween.onFinished, new EventDelegate.Callback(() =>
        {
            if (_door == null || _door.Disposed || LevelController.level.Disposing)
                return;

            if (!_door.opened.value)
            {
                closedAndCollides = true;
                collider.enabled = true;
                AudioManager.PlayIn3D(string.Format("door_{0}_close", type.ToString("G")), transform);
            }
        }));

		rigidBody = this.gameObject.AddComponent<Rigidbody> ();
		rigidBody.isKinematic = true;
		// GetComponentInChildren also checks this object, so the collider may be on the door
		// itself or on a child.
		collider = GetComponentInChildren<Collider>();
        // Dictionary.Add throws if two doors share an instance id.
        doors.Add(GetSpawnData().instanceId, this);
		_transparency = gameObject.AddComponent<TransparentObject>();
		var renderers = gameObject.GetComponentsInChildren<Renderer>();
		for (int i = 0, e = renderers.Length; i < e; i++) {
			_transparency.AddRenderer (renderers [i]);
		}
		_transparency.alphaDamping = 1;
		// Alpha 1 means fully opaque, so the door starts fully visible.
		_transparency.targetAlpha = 1;
		_transparency.Init();
	}    
    public void ExportPrepare(GameInstance instance)
    {
        // The cast throws InvalidCastException if the instance is not a Door.
        var door = (Door)instance;

        door.hits = hits;
    }

    public GameObject GetParent()
    {
        return gameObject;
    }

    public GameObject GetGameObject()
    {
        return spawnPoint.gameObject;
    }

    public SpawnData GetSpawnData()
    {
        spawnPoint.Start();
        return spawnPoint.spawnData;
    }

	TransparentObject _transparency;
	
	private void TweenAlpha()
	{
		_transparency.targetAlpha = 0;
	}

    void OnDestroy()
    {
        doors.Remove(GetSpawnData().instanceId);
    }

	private void DisablePhysics(){
		rigidBody.isKinematic = true;
		collider.enabled = false;
	}
}
