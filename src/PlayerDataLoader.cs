using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Big;
using Zenject;

/// <summary>
/// Moves PlayerData's own fields between a player and the save JSON, one JSON field per
/// PlayerData field under the same name, so a field added to PlayerData is saved too. Values are
/// written by their type: numbers, texts, enums by name, BigDouble as "numerator e exponent"
/// text, DateTime as ticks, reactive properties by their value, lists as arrays, dictionaries
/// and the game's own classes (plot states, cards, friend farmers) as objects of their public
/// fields. Engine objects (textures) are not saved. Bought upgrades are saved by id and taken
/// back from the upgrade tables. A field missing from the JSON keeps the new player's default.
/// </summary>
public class PlayerDataLoader
{
	[Inject] private CashUpgrades cashUpgrades;
	[Inject] private SeedUpgrades seedUpgrades;

	public PlayerData NewPlayer(long nowTicks)
	{
		return new PlayerData(nowTicks);
	}

	private static FieldInfo[] playerFields()
	{
		return typeof(PlayerData).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
	}

	public void fillJSON(PlayerData player, JSONObject j)
	{
		foreach (FieldInfo field in playerFields()) {
			object value = field.GetValue(player);
			JSONObject json = value is IEnumerable<UpgradeItem>
				? toJSON(((IEnumerable<UpgradeItem>)value).Select(item => item.id.ToString()).ToList())
				: toJSON(value);
			if (json != null) {
				j.AddField(field.Name, json);
			}
		}
	}

	public void fillPlayerData(JSONObject j, PlayerData player)
	{
		foreach (FieldInfo field in playerFields()) {
			JSONObject json = j.asJSONObject(field.Name);
			if (json == null) {
				continue;
			}
			switch (field.Name) {
			case "MoleGiftsOpened":
				player.MoleGiftsOpened = GiftingService.JSONToMoleGiftIDs(json);
				break;
			case "OffersShown":
				player.OffersShown = OfferManager.JSONToOfferPlacements(json);
				break;
			case "OwnedDurableBundleIDs":
				player.OwnedDurableBundleIDs = OfferManager.JSONToOwnedDurableBundleIDs(json);
				break;
			case "CashUpgradeItems":
				addUpgrades(json, cashUpgrades.levels, player.CashUpgradeItems);
				break;
			case "SeedUpgradeItems":
				addUpgrades(json, seedUpgrades.levels, player.SeedUpgradeItems);
				break;
			default:
				field.SetValue(player, fromJSON(json, field.FieldType, field.GetValue(player)));
				break;
			}
		}
	}

	/// <summary>
	/// Ids no longer in the table are dropped.
	/// </summary>
	private static void addUpgrades(JSONObject ids, List<UpgradeItem> table, ICollection<UpgradeItem> owned)
	{
		owned.Clear();
		for (int i = 0; i < ids.Count; i++) {
			UpgradeItem item = table.FirstOrDefault(u => u.id.ToString() == ids[i].str);
			if (item != null) {
				owned.Add(item);
			}
		}
	}

	// ------------------------------------------------------------------ writing -------

	/// <summary>
	/// The JSON of a value, or null for null and for types that are not saved.
	/// </summary>
	private static JSONObject toJSON(object value)
	{
		if (value == null) return null;
		Type type = value.GetType();
		if (value is string) return JSONObject.CreateStringObject((string)value);
		if (value is bool) return JSONObject.Create((bool)value);
		if (value is int) return JSONObject.Create((int)value);
		if (value is long) return JSONObject.Create((long)value);
		if (value is float) return JSONObject.Create((float)value);
		if (value is double) return JSONObject.Create((double)value);
		if (type.IsEnum) return toJSON(value.ToString());
		if (value is BigDouble) return toJSON(bigToString((BigDouble)value));
		if (value is DateTime) return toJSON(((DateTime)value).Ticks);
		if (reactiveValueType(type) != null) return toJSON(type.GetProperty("Value").GetValue(value));
		if (value is IDictionary) {
			JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
			foreach (DictionaryEntry entry in (IDictionary)value) {
				JSONObject json = toJSON(entry.Value);
				if (json != null) obj.AddField(entry.Key.ToString(), json);
			}
			return obj;
		}
		if (elementType(type) != null) {
			JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
			foreach (object element in (IEnumerable)value) {
				JSONObject json = toJSON(element);
				if (json != null) array.Add(json);
			}
			return array;
		}
		if (isGameClass(type)) {
			JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
			foreach (FieldInfo field in savedFields(type)) {
				JSONObject json = toJSON(field.GetValue(value));
				if (json != null) obj.AddField(savedName(field), json);
			}
			return obj;
		}
		return null;
	}

	private static string bigToString(BigDouble value)
	{
		return value.numerator.ToString("R", CultureInfo.InvariantCulture) + "e" + value.exponent.ToString(CultureInfo.InvariantCulture);
	}

	private static BigDouble bigFromString(string text)
	{
		int e = text.LastIndexOf('e');
		return BigDouble.create(double.Parse(text.Substring(0, e), CultureInfo.InvariantCulture),
			long.Parse(text.Substring(e + 1), CultureInfo.InvariantCulture));
	}

	// ------------------------------------------------------------------ reading -------

	/// <summary>
	/// The value of type `type` read from json. Reactive properties, lists, dictionaries and
	/// objects of the game are filled in place when current holds one.
	/// </summary>
	private static object fromJSON(JSONObject json, Type type, object current)
	{
		if (json.type == JSONObject.Type.NULL) return current;
		if (type == typeof(string)) return json.str;
		if (type == typeof(bool)) return json.b;
		if (type == typeof(int)) return (int)json.i;
		if (type == typeof(long)) return json.i;
		if (type == typeof(float)) return (float)json.n;
		if (type == typeof(double)) return json.n;
		if (type.IsEnum) return Enum.Parse(type, json.str);
		if (type == typeof(BigDouble)) return bigFromString(json.str);
		if (type == typeof(DateTime)) return new DateTime(json.i);

		Type valueType = reactiveValueType(type);
		if (valueType != null) {
			object property = current ?? create(type);
			PropertyInfo value = property.GetType().GetProperty("Value");
			value.SetValue(property, fromJSON(json, valueType, value.GetValue(property)));
			return property;
		}
		if (typeof(IDictionary).IsAssignableFrom(type)) {
			IDictionary dictionary = (IDictionary)(current ?? create(type));
			Type entryType = type.GetGenericArguments()[1];
			dictionary.Clear();
			foreach (string key in json.keys) {
				dictionary[key] = fromJSON(json[key], entryType, null);
			}
			return dictionary;
		}
		Type element = elementType(type);
		if (element != null) {
			object list = current ?? create(type);
			type.GetMethod("Clear", Type.EmptyTypes).Invoke(list, null);
			MethodInfo add = type.GetMethod("Add", new[] { element });
			for (int i = 0; i < json.Count; i++) {
				add.Invoke(list, new[] { fromJSON(json[i], element, null) });
			}
			return list;
		}
		if (isGameClass(type)) {
			object obj = current ?? create(type);
			foreach (FieldInfo field in savedFields(type)) {
				JSONObject member = json.asJSONObject(savedName(field));
				if (member != null) {
					field.SetValue(obj, fromJSON(member, field.FieldType, field.GetValue(obj)));
				}
			}
			return obj;
		}
		return current;
	}

	/// <summary>
	/// A new instance through its shortest public constructor, given empty texts, zeros and
	/// nulls; the saved fields then overwrite what it set.
	/// </summary>
	private static object create(Type type)
	{
		ConstructorInfo constructor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
		object[] args = constructor.GetParameters()
			.Select(p => p.ParameterType == typeof(string) ? string.Empty
				: p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
			.ToArray();
		return constructor.Invoke(args);
	}

	// ------------------------------------------------------------------ types -------

	/// <summary>
	/// T of a ReactiveProperty&lt;T&gt; (or a subclass of one), else null.
	/// </summary>
	private static Type reactiveValueType(Type type)
	{
		for (Type t = type; t != null; t = t.BaseType) {
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(UniRx.ReactiveProperty<>)) {
				return t.GetGenericArguments()[0];
			}
		}
		return null;
	}

	/// <summary>
	/// T of a list-like type with Add(T), else null.
	/// </summary>
	private static Type elementType(Type type)
	{
		if (type == typeof(string)) return null;
		Type enumerable = type.GetInterfaces().Concat(new[] { type })
			.FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
		if (enumerable == null) return null;
		Type element = enumerable.GetGenericArguments()[0];
		return type.GetMethod("Add", new[] { element }) != null ? element : null;
	}

	private static bool isGameClass(Type type)
	{
		return type.IsClass && type.Assembly == typeof(PlayerData).Assembly
			&& !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type);
	}

	/// <summary>
	/// Every instance field, private ones and those behind auto-properties too (a plot keeps its
	/// starting production privately).
	/// </summary>
	private static IEnumerable<FieldInfo> savedFields(Type type)
	{
		return type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
	}

	private static string savedName(FieldInfo field)
	{
		return field.Name.EndsWith(">k__BackingField") ? field.Name.Substring(1, field.Name.IndexOf('>') - 1) : field.Name;
	}
}
