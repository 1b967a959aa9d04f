using System.IO;
using UnityEngine;
using VirtualGoodsFramework;
using Xunit;

public class BootTests : GameTest
{
	// J01: the game starts, loads the catalogue and keeps the player's progress in its data folder
	[Fact]
	public void LaunchLoadsTheMenuWithTheCatalogueAndSavesProgress()
	{
		Assert.True(Boot());
		var vgm = VirtualGoodsManager.instance;
		Assert.NotNull(vgm.FindGoodByName("health_kit"));
		Assert.NotNull(vgm.FindCurrencyByName("credits"));
		Assert.True(File.Exists(Path.Combine(dataPath, "GameData", "Player0")));
		Assert.Equal("en", LocalizationManager.instance.Language);
		Assert.Empty(errors);
	}

	// a saved good whose record was edited (its file re-signed, so only the record's own CRC can tell) is reset
	[Fact]
	public void AnEditedSavedGoodIsResetOnTheNextLaunch()
	{
		Assert.True(Boot());
		VirtualGood kits = VirtualGoodsManager.instance.FindGoodByName("health_kit");
		kits.Give(5);
		Host.Reset(dataPath);
		Listen();
		EditSaved("vg-item-health_kit", "<quantity>5</quantity>", "<quantity>50</quantity>");

		Assert.True(Boot());
		Assert.Equal(0, VirtualGoodsManager.instance.FindGoodByName("health_kit").quantity);
	}
}
