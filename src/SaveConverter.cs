/*
 * Converts a garage car between the local GarageObj form and a server record. ToServer copies the
 * ids and prices and packs the byte save as Base64, split into 100-character chunks. FromServer
 * joins the numbered Data entries back into bytes. Saves older than Globals.SAVE_VERSION are first
 * rebuilt by OldSave, which loads the car into a temporary instance, reads its save again, stores
 * it on the GarageObj and saves the garage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SaveConverter
{
	/// <summary>
	/// This is the server-facing shape of one car; Data holds the Base64 save in chunks.
	/// </summary>
	public class ServerCar
	{
		public string LocalId;

		public string ItemInstanceId;

		public int SellPrice;

		public int SubtractAmount;

		public string ItemId;

		public string[] Data;
	}

	public static object ToServer(GarageObj garageObj)
	{
		ServerCar serverCar = new ServerCar
		{
			LocalId = garageObj.ID,
			ItemInstanceId = garageObj.InstanceID,
			SellPrice = (int)garageObj.SellPrice,
			SubtractAmount = (int)garageObj.SubtractAmount,
			ItemId = garageObj.Prefab
		};
		byte[] save = garageObj.Save;
		// An empty save returns a record whose Data stays null.
		if (save.Length == 0)
		{
			return serverCar;
		}
		// The first byte of the save is its format version.
		if (save[0] < Globals.SAVE_VERSION)
		{
			save = OldSave(garageObj);
			serverCar.SellPrice = (int)garageObj.SellPrice;
		}
		string text = Convert.ToBase64String(save);
		// The '*' marks the end of the data, so FromServer can drop anything after it once the
		// chunks are joined.
		text += "*";
		serverCar.Data = Tools.SplitByLength(text, 100);
		return serverCar;
	}

	public static byte[] FromServer(Dictionary<string, string> save)
	{
		string text = string.Empty;
		// Reads Data1, Data2 and so on in order and stops at the first missing index. With no
		// Data1 the text stays empty and an empty array is returned.
		for (int i = 1; save.ContainsKey("Data" + i); i++)
		{
			text += save["Data" + i];
		}
		text = text.Split('*')[0];
		return Convert.FromBase64String(text);
	}

	public static byte[] OldSave(GarageObj garageObj)
	{
		// The temporary car is placed at 1000 on each axis and destroyed once its save has been
		// read.
		GameObject gameObject = UnityEngine.Object.Instantiate(CarInformation.Instance.GetPrefab(garageObj.Prefab), Vector3.one * 1000f, Quaternion.identity);
		CarController carController = gameObject.GetComponent<CarController>();
		carController.Load(garageObj, quiet: true);
		byte[] save = carController.GetSave();
		garageObj.Save = save;
		GarageController.SaveGarage();
		UnityEngine.Object.Destroy(gameObject);
		return save;
	}

	/// <summary>
	/// Rebuilds the PartPurchaser block, keeping only the parts listed in PartsController. It reads
	/// each purchased part id with its RGB colours, takes the second byte of each PartsController
	/// pair as a part id, and writes count, id, colour count and colours for those ids. Every count
	/// is a single byte, so at most 255 entries fit. An id missing from PartPurchaser throws
	/// KeyNotFoundException.
	/// </summary>
	private static byte[] RemoveUnusedParts(Dictionary<string, byte[]> save)
	{
		Dictionary<byte, Color[]> dictionary = new Dictionary<byte, Color[]>();
		List<byte> list = new List<byte>();
		MemoryStream memoryStream = new MemoryStream(save["PartPurchaser"]);
		using (BinaryReader binaryReader = new BinaryReader(memoryStream))
		{
			byte partCount = binaryReader.ReadByte();
			for (int i = 0; i < partCount; i++)
			{
				byte key = binaryReader.ReadByte();
				byte colorCount = binaryReader.ReadByte();
				Color[] colors = new Color[colorCount];
				for (int j = 0; j < colorCount; j++)
				{
					colors[j] = new Color32(binaryReader.ReadByte(), binaryReader.ReadByte(), binaryReader.ReadByte(), byte.MaxValue);
				}
				dictionary.Add(key, colors);
			}
		}
		memoryStream.Close();
		memoryStream = new MemoryStream(save["PartsController"]);
		using (BinaryReader binaryReader = new BinaryReader(memoryStream))
		{
			byte partCount = binaryReader.ReadByte();
			for (int k = 0; k < partCount; k++)
			{
				binaryReader.ReadByte();
				list.Add(binaryReader.ReadByte());
			}
		}
		memoryStream.Close();
		memoryStream = new MemoryStream();
		byte[] result;
		using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
		{
			binaryWriter.Write((byte)list.Count);
			foreach (byte item in list)
			{
				binaryWriter.Write(item);
				binaryWriter.Write((byte)dictionary[item].Length);
				foreach (Color color in dictionary[item])
				{
					Tools.WriteColor(binaryWriter, color);
				}
			}
			result = memoryStream.ToArray();
		}
		memoryStream.Close();
		return result;
	}
}
