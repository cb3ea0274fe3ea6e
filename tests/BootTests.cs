/*
 * Boots scene zero on a fresh data folder and checks that a first run ends in the menu with the
 * nation picker up and the loader gone.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootsThroughSceneZeroIntoTheMenuWithTheNationPickerOnAFirstRun()
	{
		Game.Start();

		Assert.True(ComponentSingleton<Platform>.Instance.IsInitialized());
		Assert.NotNull(QuavitecMain.Instance);
		Assert.Null(Object.FindObjectOfType(typeof(GameLoader)));
		Assert.True(Player.Find("MainMenu").activeInHierarchy);
		Assert.NotNull(Player.Find("NationPickerPanel"));
		Assert.Null(Player.Find("MenuButtons"));
	}
}
