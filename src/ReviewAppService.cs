/*
 * Decides whether to ask the player for an app review. On each new app version the review becomes
 * pending again unless the player marked it as needing improvement. ReadyForReview is true only
 * while both online and pending. ReviewGame and NeedsImprovement record the player's answer.
 */
using Zenject;
using UnityEngine;
using UniRx;

public class ReviewAppService {


    [Inject] BaseData Data;

    [Inject (Id = "Root")]
    private GameObject root;

    [Inject] GameSettings settings;

    [Inject] ConnectivityService connectivityService;

    public ReadOnlyReactiveProperty<bool> ReadyForReview;

    public IObservable<bool> isReviewPending;

    [Inject]
    public void Init() {
        var version = Application.version;
        // Any difference from the stored version counts, not just a newer one.
        if (Data.LastVersionReviewed.CompareTo(version) != 0) {
            if (Data.ReviewState.Value != BaseData.ReviewStates.NeedsImprovement) {
                Data.ReviewState.Value = BaseData.ReviewStates.Pending;
            }
            Data.LastVersionReviewed = version;
        }

        isReviewPending = Data.ReviewState.Select(state => state == BaseData.ReviewStates.Pending);
        // CombineLatest emits only once both sources have produced a value.
        ReadyForReview = connectivityService.InternetConnectionAvailable.CombineLatest(isReviewPending, (online, pending) => online && pending).ToReadOnlyReactiveProperty();
    }

    public void ReviewGame() {
        Data.ReviewState.Value = BaseData.ReviewStates.Reviewed;
        Data.HasReviewed.Value = true;
        // HasReviewed is set as well as the state, so it stays true even if the state later
        // changes.
        XPromoPlugin.openAppStore("BUILDAWAY");
    }

    public void NeedsImprovement() {
        Data.ReviewState.Value = BaseData.ReviewStates.NeedsImprovement;
    }
}
