/*
 * Rotates through the promoted app codes from settings and publishes the current one in ChangeApp
 * for buttons to follow. It advances at injection, every XPromoDuration seconds, and on each
 * button press, all sharing one index.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using UniRx;
using UniRx.Triggers;
using Zenject;

public class XPromoService
{
    [Inject]
    private GameService game;

    [Inject(Id = "Root")]
    private GameObject root;

    public ReactiveProperty<string> ChangeApp = new ReactiveProperty<string>(string.Empty);

    private int m_appIndex = -1;

    [Inject]
    private void Init()
    {
        SetNextXPromoApp();

        Observable.Interval(TimeSpan.FromSeconds(game.settings.XPromoDuration)).Subscribe(_ =>
        {
            SetNextXPromoApp();
        }).AddTo(root);
    }

    public void SetNextXPromoApp()
    {
        List<string> apps = game.settings.XPromotedApps;
        if (apps.Count > 0)
        {
            // get next app
            m_appIndex = (m_appIndex + 1) % apps.Count;
            ChangeApp.Value = apps[m_appIndex];
        }
        else
        {
            ChangeApp.Value = string.Empty;
        }
    }
}
