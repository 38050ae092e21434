using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a forgotten world with its own save folder.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A fresh Guid per test keeps one test's saves from ever reaching another.
	/// </summary>
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Captured here so Dispose can undo commaDecimals.
	/// </summary>
	readonly CultureInfo culture = CultureInfo.CurrentCulture;

	protected GameTest()
	{
		Engine.reset();
		Application.persistentDataPath = saveFolder;
	}

	// The machine writes decimals with a comma, as a German one does
	protected void commaDecimals()
	{
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
	}

	public void Dispose()
	{
		CultureInfo.CurrentCulture = culture;
		// A test that never saved leaves no folder.
		if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
	}
}
