using UnityEngine;

namespace WPM {

	/// <summary>
	/// Customizable attributes for each data type (country, province, etc.)
	/// </summary>
	public interface IExtendableAttribute {
		/// <summary>
		/// Lets a caller test for attributes before reading attrib.
		/// </summary>
		bool hasAttributes { get;  }
		JSONObject attrib { get; set; }
	}

}
