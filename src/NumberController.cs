using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Puts a plate from the plate prefab on each active NumberPlace of the car and shows the number,
/// region and text colour on them.
/// </summary>
public class NumberController : TuningSingelton<NumberController>, ITuning
{
	[SerializeField]
	private GameObject _numberplate;

	private readonly List<NumberplateObject> _plates = new List<NumberplateObject>();
	public string Number = "", Region = "";
	public Color TextColor = Color.black;

	private void Awake()
	{
		foreach (NumberPlace place in GetComponentsInChildren<NumberPlace>(true))
		{
			if (place.Active())
				_plates.Add(Instantiate(_numberplate, place.transform).GetComponent<NumberplateObject>());
		}
		Refresh();
	}

	public void SetNumber(string number, string region)
	{
		Number = number;
		Region = region;
		Refresh();
	}

	public void SetColor(Color color)
	{
		TextColor = color;
		Refresh();
	}

	private void Refresh()
	{
		foreach (NumberplateObject plate in _plates)
		{
			plate.SetNumber(Number, Region);
			plate.SetTextColor(TextColor);
		}
	}

	public void SetEnableConfig(byte saveVersion, byte[] data) => SetConfig(saveVersion, data);

	/// <summary>
	/// The number and the region as strings, then the text colour as RGB bytes.
	/// </summary>
	public void SetConfig(byte saveVersion, byte[] data)
	{
		using (var reader = new BinaryReader(new MemoryStream(data)))
		{
			SetNumber(reader.ReadString(), reader.ReadString());
			SetColor(new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), 255));
		}
	}

	public byte[] GetConfig()
	{
		var stream = new MemoryStream();
		using (var writer = new BinaryWriter(stream))
		{
			writer.Write(Number);
			writer.Write(Region);
			Tools.WriteColor(writer, TextColor);
		}
		return stream.ToArray();
	}
}
