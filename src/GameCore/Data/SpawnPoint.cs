/*
 * Records a scene spawn point's placement into a SpawnData record when the component starts. It
 * stores the top-down 2D position, a path-based instance id, the spawn type and bounds from the
 * nearest collider. When the parent has a DoorController, it uses the door's collider instead. For
 * a box collider it also records one face rectangle as four world-space x, z corners. It then
 * appends the 2D positions of all AnchorPoint components under the parent. The parent transform
 * must exist, since both the door check and the anchor search go through it.
 */
using UnityEngine;
using System.Collections.Generic;
using GameCore.Tools;
using GameCore.Tools.Physic;

namespace GameCore.Data
{
public class SpawnPoint : MonoBehaviour
{
	public SpawnData spawnData;

	public SpawnType type;

	public bool FindRectFloorPlane;

	public void Start()
	{
		spawnData = new SpawnData();
		spawnData.position = transform.position.ConvertTopDownTo2D ();
		spawnData.instanceId = gameObject.GetGameObjectPathMD5();

		var isDoor = transform.parent.GetComponent<DoorController>() != null;
		var collider = !isDoor ? GetComponentInChildren<Collider>() : transform.parent.GetComponentInChildren<Collider>();

		if(collider != null)
		{
			spawnData.x1 = collider.bounds.center.x;
			spawnData.y1 = collider.bounds.center.y;
			spawnData.z1 = collider.bounds.center.z;
			
			// The x and z extents are padded by 1 unit, while y2 holds the full height rather than
			// the half extent.
			spawnData.x2 = collider.bounds.extents.x + 1;
			spawnData.y2 = collider.bounds.extents.y * 2;
			spawnData.z2 = collider.bounds.extents.z + 1;
		}

		// Without a BoxCollider, hasRect stays unset and rectRaw is not created.
		var doorRect = collider as BoxCollider;
		if(doorRect != null)
		{
			spawnData.hasRect = true;
			spawnData.rectRaw = new List<float>(8);

			Vector3 normalSize = doorRect.size;
			List<List<Vector3>> rectangles = new List<List<Vector3>>(3);
			for (int i = 0; i < 3; i++)
				rectangles.Add(new List<Vector3>(4));
			
			// Three local-space faces through the box center: rectangles[0] lies in the x-z plane,
			// [1] in x-y and [2] in y-z, each given as four corners in order around its edge.
			rectangles[0].Add(doorRect.center + new Vector3(normalSize.x, 0, normalSize.z)*0.5f); 
			rectangles[0].Add(doorRect.center + new Vector3(normalSize.x, 0, -normalSize.z)*0.5f); 
			rectangles[0].Add(doorRect.center + new Vector3(-normalSize.x, 0, -normalSize.z)*0.5f);
			rectangles[0].Add(doorRect.center + new Vector3(-normalSize.x, 0, normalSize.z)*0.5f);
			
			rectangles[1].Add(doorRect.center + new Vector3(normalSize.x, normalSize.y, 0)*0.5f); 
			rectangles[1].Add(doorRect.center + new Vector3(normalSize.x, -normalSize.y, 0)*0.5f); 
			rectangles[1].Add(doorRect.center + new Vector3(-normalSize.x, -normalSize.y, 0)*0.5f);
			rectangles[1].Add(doorRect.center + new Vector3(-normalSize.x, normalSize.y, 0)*0.5f);
			
			rectangles[2].Add(doorRect.center + new Vector3(0, normalSize.y, normalSize.z)*0.5f); 
			rectangles[2].Add(doorRect.center + new Vector3(0, normalSize.y, -normalSize.z)*0.5f); 
			rectangles[2].Add(doorRect.center + new Vector3(0, -normalSize.y, -normalSize.z)*0.5f);
			rectangles[2].Add(doorRect.center + new Vector3(0, -normalSize.y, normalSize.z)*0.5f);
			
			// Moves every corner into world space, so the rotation and scale of the collider's
			// transform are applied.
			for (int rect = 0; rect < rectangles.Count; rect++)
				for (int vert = 0; vert < 4; vert++)
					rectangles[rect][vert] = doorRect.transform.TransformPoint (rectangles[rect][vert]);

			List<Vector3> rightPlaneRect;
			if(FindRectFloorPlane)
			{
				// Picks the face whose projection onto the world x-z plane has the largest area,
				// so a rotated box still yields its floor-like face.
				float maxFloorArea = 0;
				var greatestArea = -1;
				var projectedPoints = new List<Vector2>(4);
				var areaComp = new System.Func<List<Vector2>, float>(_verts =>
				{
					float area = 0.0f;
					// Shoelace formula over the closed polygon: a 2 by 2 square projects to an
					// area of 4, and a face standing edge-on to the floor projects to 0.
					area += (_verts[_verts.Count - 1].x) * (_verts[0].y);
					area -= (_verts[0].x) * (_verts[_verts.Count - 1].y);
					for (int i = 0; i < _verts.Count - 1; i++)
					{
						area += (_verts[i].x) * (_verts[i + 1].y);
						area -= (_verts[i + 1].x) * (_verts[i].y);
					}

					area *= 0.5f;
					area = Mathf.Abs(area);
					return area;
				}
				);

				for (var i = 0; i < rectangles.Count; i++)
				{
					var rectangle = rectangles[i];
					for (var j = 0; j < 4; j++)
					{
						projectedPoints.Add(new Vector2(rectangle[j].x, rectangle[j].z));
					}
					var currentArea = areaComp(projectedPoints);
					if (currentArea > maxFloorArea)
					{
						maxFloorArea = currentArea;
						greatestArea = i;
					}
					projectedPoints.Clear();
				}
				rightPlaneRect = rectangles[greatestArea];	
			}
			else rightPlaneRect = rectangles[0];	

				// rectRaw gets x then z for each corner, 8 floats in all.
				for(var j = 0; j < 4; j++)
			{
				spawnData.rectRaw.Add(rightPlaneRect[j].x);
				spawnData.rectRaw.Add(rightPlaneRect[j].z);
			}

		}

		var anchors = transform.parent.GetComponentsInChildren<AnchorPoint>();
		if(anchors != null && anchors.Length > 0)
		{
			spawnData.anchorsRaw = new List<float>();
			for(int i = 0; i < anchors.Length; i++)
			{
				// Two floats are stored per anchor, in anchor order.
				var pos = anchors[i].position; //2D Point
				spawnData.anchorsRaw.Add(pos.x);
				spawnData.anchorsRaw.Add(pos.y);
			}
		}

		spawnData.type = type;
	}
}
}
