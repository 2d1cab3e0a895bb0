/*
 * Spawns a cat when the durable market seed multiplier first goes above 1, and a dog when the
 * durable offline coin multiplier first does. Each pet is placed at its node and gets animator
 * triggers from sun events and outhouse clicks. SetRainTriggers is called from outside and plays
 * rain on whichever pets exist. The pet ids 1 and 2 passed to InitializeSoundTriggers route those
 * triggers to the cat or the dog.
 */
using UnityEngine;
using UniRx;
using Zenject;

public class PetManager : MonoBehaviour
{
    [Inject] GameService game;
    [Inject] GameInstantiator instantiator;
    [SerializeField] private Transform m_petCatNode, m_petDogNode;
    [SerializeField] private Animator m_barnDoorLeft, m_barnDoorRight;
    private Animator m_catAnimator, m_dogAnimator;

    private void Start()
    {
        // Take(1) makes each pet spawn at most once, even if the multiplier changes again.
        game.Player.DurableMarketSeedMultiplier
            .Where(mult => mult > 1)
            .Take(1)
            .Subscribe(_ => InitializeCat()
        ).AddTo(this);
        
        game.Player.DurableOfflineCoinMultiplier
            .Where(mult => mult > 1)
            .Take(1)
            .Subscribe(_ => InitializeDog()
        ).AddTo(this);
    }

    private void InitializeCat()
    {
        var petCat = instantiator.Instantiate("Pets/petsSceneCat");
        // Resetting the local transform after parenting puts the pet exactly on the node's
        // position, rotation and scale.
        petCat.transform.SetParent(m_petCatNode);
        petCat.transform.localRotation = Quaternion.identity;
        petCat.transform.localPosition = Vector3.zero;
        petCat.transform.localScale = Vector3.one;
        m_catAnimator = petCat.GetComponentInChildren<Animator>();
        InitializeSoundTriggers(1);
        // Only the cat unlocks the barn doors.
        m_barnDoorLeft.SetBool("CatLocked", false);
        m_barnDoorRight.SetBool("CatLocked", false);
    }

    private void InitializeDog()
    {
        var petDog = instantiator.Instantiate("Pets/petsSceneDog");
        petDog.transform.SetParent(m_petDogNode);
        petDog.transform.localRotation = Quaternion.identity;
        petDog.transform.localPosition = Vector3.zero;
        petDog.transform.localScale = Vector3.one;
        m_dogAnimator = petDog.GetComponentInChildren<Animator>();
        InitializeSoundTriggers(2);
    }
    
    /// <summary>
    /// Called once per spawned pet, so with both pets every event triggers each animator once
    /// through its own subscription.
    /// </summary>
    void InitializeSoundTriggers(int pet)
    {
        // Sun
        game.SunEventOn.Where(on => on)
            .Select(_ => "Sun")
            .Subscribe(trigger => { SetTrigger(trigger, pet); })
            .AddTo(this);

        // The first "off" value is skipped, so Idle is set only on later switches from sun to off.
        game.SunEventOn.Where(on => !on).Skip(1)
            .Select(_ => "Idle")
            .Subscribe(trigger => { SetTrigger(trigger, pet); })
            .AddTo(this);

        // Outhouse
        game.UI.ObjectClicks
            .Where(obj => obj == "Outhouse")
            .Select(_ => "Poop")
            .Subscribe(trigger => { SetTrigger(trigger, pet); })
            .AddTo(this);
    }

    private void SetTrigger(string trig, int pet)
    {
        // A pet that has not spawned, or whose prefab has no Animator, is skipped.
        if (pet == 1 && m_catAnimator != null)
            m_catAnimator.SetTrigger(trig);
        else if (pet == 2 && m_dogAnimator != null)
            m_dogAnimator.SetTrigger(trig);
    }

    // Trigger rain sounds when pets are enabled and it's raining
    public void SetRainTriggers()
    {
        // Rain plays only while the rain timer is above zero.
        if (game.Player.RainTimer.Value > 0)
        {
            if (m_dogAnimator != null)
                m_dogAnimator.SetTrigger("Rain");
            if (m_catAnimator != null)
                m_catAnimator.SetTrigger("Rain");
        }
    }
}
