/*
 * Exposes this object's world position as a 2D map Point through the top-down conversion.
 */
using UnityEngine;
using GameCore.Data;

namespace GameCore.Tools.Physic {
	public class AnchorPoint: MonoBehaviour {
		
		public Point position { 
			get { 
				return GeomUtils.ConvertTopDownTo2D(this.transform.position);
			}
		}
	}
}
