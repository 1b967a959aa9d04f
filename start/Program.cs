// Starts the game as the engine would: the boot scene in a fresh world whose data folder is the first argument (or
// ./data), frames until Bootstrap has loaded the menu; then prints the level, the catalogue and the language.
using System;
using System.IO;
using UnityEngine;
using VirtualGoodsFramework;

static class Program
{
	static int Main(string[] args)
	{
		Host.Reset(Path.GetFullPath(args.Length > 0 ? args[0] : "data"));
		BootScene.Load();
		bool loaded = Host.RunUntil(() => Application.loadedLevelName == "menu", 60f);
		Console.WriteLine("level: " + Application.loadedLevelName);
		var vgm = VirtualGoodsManager.instance;
		foreach (VirtualCurrency currency in vgm.currencies)
		{
			Console.WriteLine("currency: " + currency.name + " " + currency.Amount);
		}
		foreach (VirtualGood good in UnityEngine.Object.FindObjectsOfType(typeof(VirtualGood)))
		{
			Console.WriteLine("good: " + good.id + " " + good.quantity);
		}
		Console.WriteLine("language: " + LocalizationManager.instance.Language);
		return loaded ? 0 : 1;
	}
}
