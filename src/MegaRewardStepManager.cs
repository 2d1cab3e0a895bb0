/*
 * Shows its object only while the player's mega goal step is at or past the step given to Init,
 * and keeps tracking until the object is destroyed.
 */
using UnityEngine;
using UniRx;
using Zenject;

public class MegaRewardStepManager : MonoBehaviour
{
    [Inject] private PlayerData player;
    private int step;
    
    public void Init(int s)
    {
        step = s;
        player.MegaPlayerGoalStep.Select(currentStep => currentStep >= step)
            .SubscribeToActive(gameObject).AddTo(this);
    }
}
