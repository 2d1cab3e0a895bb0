using System;
using System.IO;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps the player in saveGame.idl under the persistent data path, encrypted by the bound
/// Encryptor. Each save first copies the previous file to saveGameBak.idl, which Load falls back
/// to when the main file is missing or broken; with neither readable a new player starts.
/// </summary>
public class SaveLoad
{
	public const string SaveFileName = "saveGame.idl";
	public const string BackupFileName = "saveGameBak.idl";

	[Inject] private Encryptor encryptor;
	[Inject] private PlayerDataLoader loader;
	[Inject] private TimeService timeService;

	public static string GetPersistentDataPath()
	{
		return Application.persistentDataPath;
	}

	private static string pathOf(string fileName)
	{
		return Path.Combine(GetPersistentDataPath(), fileName);
	}

	public BaseData Load()
	{
		foreach (string fileName in new[] { SaveFileName, BackupFileName }) {
			string path = pathOf(fileName);
			if (!File.Exists(path)) {
				continue;
			}
			try {
				BaseData data = JSONToBaseData(JSONObject.Create(encryptor.Decrypt(File.ReadAllText(path))));
				this.debug("Loaded " + fileName);
				return data;
			} catch (Exception e) {
				this.debug("Could not load " + fileName, e);
			}
		}
		this.debug("No readable save, starting a new player");
		return loader.NewPlayer(timeService.NowTicks());
	}

	/// <summary>
	/// Stamps LastSaved with now and writes the save; reason names the moment for the log.
	/// </summary>
	public void Save(BaseData data, string reason)
	{
		data.LastSaved = timeService.NowTicks();
		SaveWithPreadjustedTime(data, reason);
	}

	/// <summary>
	/// Writes the save keeping the times the data already holds (cloud progress that was adjusted
	/// to this device's clock).
	/// </summary>
	public void SaveWithPreadjustedTime(BaseData data, string reason)
	{
		string text = encryptor.Encrypt(BaseDataToJSON(data).ToString());
		Directory.CreateDirectory(GetPersistentDataPath());
		string path = pathOf(SaveFileName);
		if (File.Exists(path)) {
			File.Copy(path, pathOf(BackupFileName), true);
		}
		string temp = path + ".tmp";
		File.WriteAllText(temp, text);
		File.Move(temp, path, true);
		this.debug("Saved game (" + reason + ")");
	}

	public JSONObject BaseDataToJSON(BaseData data)
	{
		JSONObject j = new JSONObject(JSONObject.Type.OBJECT);
		new BaseDataConverterImpl().fillJSON(data, j);
		loader.fillJSON((PlayerData)data, j);
		return j;
	}

	/// <summary>
	/// A new player overlaid with the JSON; saves older than the current version are read by
	/// LegacyBaseDataConverter. The result carries the current save version.
	/// </summary>
	public BaseData JSONToBaseData(JSONObject j)
	{
		if (j == null || j.type != JSONObject.Type.OBJECT) {
			throw new FormatException("Save is not a JSON object");
		}
		PlayerData player = loader.NewPlayer(timeService.NowTicks());
		long version = j.asLong("SaveFileVersion", () => 0L);
		BaseDataConverterImpl converter = version < BaseData.CurrentSaveFileVersion ? new LegacyBaseDataConverter() : new BaseDataConverterImpl();
		converter.fillBaseData(j, player);
		loader.fillPlayerData(j, player);
		return player;
	}

	public void SaveTexture2DAsPNG(Texture2D texture, string fileName)
	{
		Directory.CreateDirectory(GetPersistentDataPath());
		File.WriteAllBytes(pathOf(fileName), texture.EncodeToPNG());
	}

	public bool FileExists(string fileName)
	{
		return File.Exists(pathOf(fileName));
	}
}
