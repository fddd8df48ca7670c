/*
 * Declares a shared contract for entities holding a list of Region objects, exposing their name,
 * lat-lon center, local position, main-region index and area, and 2D bounding rectangle.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace WPM {
    // Entities
    public interface IAdminEntity {

		string name {
			get;
			set;
		}
		List<Region> regions {
			get;
			set;
		}
		Vector2 latlonCenter {
			get;
			set;
		}
		Vector3 localPosition {
			get;
		}
		int mainRegionIndex {
			get;
			set;
		}
		float mainRegionArea {
			get;
		}
		Rect regionsRect2D {
			get;
			set;
		}
		float regionsRect2DArea {
			get;
		}

		bool foldOut {
			get;
			set;
		}
	}
}
