using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Sits on the box opening animation; its animation events tell when the found piece sounds and
/// when the end state shows. Both flags go back to false for each new piece.
/// </summary>
public class GachaOpeningSequence : MonoBehaviour
{
    [Inject] private GameService game;
    [Inject] private GachaService gacha;

    public ReactiveProperty<bool> PlayPieceSoundClip = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> ShowGachaEndState = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Runs at injection, so it subscribes before GachaBoxManager waits for the flags of a piece.
    /// </summary>
    [Inject]
    private void Init()
    {
        gacha.AddedPieces
            .Merge(gacha.DuplicatePieces)
            .Subscribe(_ =>
            {
                PlayPieceSoundClip.Value = false;
                ShowGachaEndState.Value = false;
            })
            .AddTo(this);
    }

    // animation event
    public void PlayPieceSound()
    {
        PlayPieceSoundClip.Value = true;
    }

    // animation event
    public void ShowEndState()
    {
        ShowGachaEndState.Value = true;
    }

    /// <summary>
    /// Animation event at the end: the back button, disabled while the box opened, works again.
    /// </summary>
    public void SequenceEnded()
    {
        game.UI.BackButton.gameObject.GetComponent<AndroidBackButton>().enabled = true;
    }
}
