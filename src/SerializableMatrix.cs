using System;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlRoot("SerializableMatrix")]
public struct SerializableMatrix {
	public int itemID;
	public int matrixID;
	public Quaternion rotation;

	public Vector3[][] PlaceItemsMatrix;

	/// <summary>
	/// Needs at least one non-null row that holds a non-null item; otherwise First throws. Item id,
	/// matrix id and rotation are all taken from that first item.
	/// </summary>
	public SerializableMatrix(GameItems.PlaceItem[][] placeItemsMatrix, int matrixId) {
		//Finding any PlaceItem with parent interactive item object
		var pi = placeItemsMatrix.First(x => x != null).First(x => x != null);
			
		//Setting parameters
		itemID = pi.items[0].id;
		matrixID = pi.matrixId;
		rotation = pi.transform.rotation;
		
		//Cast to Vector3 matrix due to Quartenion isn't serialisable
		PlaceItemsMatrix = Matrix.ToVector3(placeItemsMatrix);
	}

	public string path {
		get {
			return GameItems.DB_Core.IdToName(itemID);
		}
	}
	public static Matrix Cast(SerializableMatrix source) {
		return new Matrix(source);
	}
}
