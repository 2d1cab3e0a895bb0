/*
 * Swaps each of six scene objects between its normal and golden version based on the player's
 * unlocked golden item IDs. Start first builds two dictionaries keyed by the same strings, then
 * hides the normal and shows the golden object for every ID already unlocked, and finally applies
 * the same swap to each ID added later. The dictionaries must exist before either step runs, so
 * setupitemDictionaries comes first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using UniRx;

public class GoldenItemManager : MonoBehaviour {

	[Inject] private GameService game;

	public GameObject m_normalDoghouse;
	public GameObject m_normalTractor;
	public GameObject m_normalOuthouse;
	public GameObject m_normalBird;
	public GameObject m_normalBoat;
	public GameObject m_normalSickle;
	public GameObject m_goldenDoghouse;
	public GameObject m_goldenTractor;
	public GameObject m_goldenOuthouse;
	public GameObject m_goldenBird;
	public GameObject m_goldenBoat;
	public GameObject m_goldenSickle;
	/// <summary>
	/// Both dictionaries use the same six keys, the names of GemShopManager.ObType values such as
	/// "Tractor"; an ID outside these throws KeyNotFoundException at the indexer.
	/// </summary>
	private Dictionary<string, GameObject> m_goldenObjects;
	private Dictionary<string, GameObject> m_normalObjects;

	void Start () 
	{
		setupitemDictionaries();
		
		// Covers IDs unlocked before this component started, because ObserveAdd reports only later
		// additions.
		foreach(string goldenItem in game.Player.UnlockedGoldenItemIDs)
		{
			m_normalObjects[goldenItem].SetActive(false);
			m_goldenObjects[goldenItem].SetActive(true);
		}
		
		// The subscription is tied to this component through AddTo, so it stops when the component
		// is destroyed.
		game.Player.UnlockedGoldenItemIDs
			.ObserveAdd()
			.Select(n => n.Value)
			.Subscribe(goldenItem => 
			{
				m_normalObjects[goldenItem].SetActive(false);
				m_goldenObjects[goldenItem].SetActive(true);
			}).AddTo(this);
	}
	
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each ObType may be registered only once per
	/// dictionary.
	/// </summary>
	private void setupitemDictionaries()
	{
		m_normalObjects = new Dictionary<string, GameObject>();
		m_goldenObjects = new Dictionary<string, GameObject>();

		m_normalObjects.Add(GemShopManager.ObType.Doghouse.ToString(),	m_normalDoghouse);
		m_goldenObjects.Add(GemShopManager.ObType.Doghouse.ToString(),	m_goldenDoghouse);
		m_normalObjects.Add(GemShopManager.ObType.Tractor.ToString(),	m_normalTractor);
		m_goldenObjects.Add(GemShopManager.ObType.Tractor.ToString(),	m_goldenTractor);
		m_normalObjects.Add(GemShopManager.ObType.Outhouse.ToString(),	m_normalOuthouse);
		m_goldenObjects.Add(GemShopManager.ObType.Outhouse.ToString(),	m_goldenOuthouse);	
		m_normalObjects.Add(GemShopManager.ObType.Bird.ToString(),		m_normalBird);
		m_goldenObjects.Add(GemShopManager.ObType.Bird.ToString(),		m_goldenBird);
		m_normalObjects.Add(GemShopManager.ObType.Boat.ToString(),		m_normalBoat);
		m_goldenObjects.Add(GemShopManager.ObType.Boat.ToString(),		m_goldenBoat);
		m_normalObjects.Add(GemShopManager.ObType.Sickle.ToString(),	m_normalSickle);
		m_goldenObjects.Add(GemShopManager.ObType.Sickle.ToString(),	m_goldenSickle);
	}
}
