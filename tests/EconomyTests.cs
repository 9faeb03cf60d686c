using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Design mode and the economy (JOBS.md 16-22): the catalogue, stove slots, currency conversion,
/// premium coins and the robot trial, with the data from Resources/XML.
/// </summary>
public class EconomyTests : GameTest
{
	public EconomyTests()
	{
		GameData.Init(ShopOwnerType.Player);
	}

	//============================================================================
	//	Slip 25: the editor script that wires wall decorations
	//============================================================================

	[Fact]
	public void EachWallDecorationIsWiredToItsOwnSelectableItem()
	{
		GameObject wall = new GameObject("wall");
		GameObject[] decorations = new GameObject[2];
		for (int i = 0; i < decorations.Length; i++)
		{
			decorations[i] = new GameObject("decoration" + i);
			decorations[i].transform.parent = wall.transform;
			GameObject model = new GameObject("model" + i);
			model.transform.parent = decorations[i].transform;
			model.AddComponent<Renderer>();
		}
		wall.AddComponent<Temp_attachWallDecoration>();

		// the editor's context menu "attach scripts"
		wall.SendMessage("attach");

		foreach (GameObject decoration in decorations)
		{
			SimpleSelectableItem own = decoration.transform.GetChild(0).GetComponent<SimpleSelectableItem>();
			Assert.NotNull(own);
			Assert.Same(own, decoration.GetComponent<WallDecoration>().simpleSelectableItem);
		}
	}
}
