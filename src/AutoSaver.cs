using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Saves the player every SaveEverySeconds while the game runs, so a crash loses little.
/// </summary>
public class AutoSaver : IInitializable
{
    public const float SaveEverySeconds = 60f;

    [Inject] SaveLoad saveLoad;
    [Inject] PlayerData player;
    [Inject(Id = "Root")] GameObject root;

    public void Initialize()
    {
        Observable.Interval(TimeSpan.FromSeconds(SaveEverySeconds))
            .Subscribe(_ => saveLoad.Save(player, "auto_save"))
            .AddTo(root);
    }
}
