/*
 * Runs the animated effect of a card that asks for a choice that is passed on as a color. OnEffect
 * plays the intro animation and then waits for a pick. A local AI picks at random after a short
 * delay, and Update runs a countdown after which the master client picks at random. OnSellect
 * forwards the first pick as a CardColor to DeckManager. OnReceivedSellect plays the chosen
 * option's animation and finishes through DeckManager.EndCardEffect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardEffect : MonoBehaviour
{
    Animator anim;
    /// <summary>
    /// Index order matters: Start gives each entry its index as id, and OnSellect casts that index
    /// straight to CardColor.
    /// </summary>
    public EffectSellection[] effectSellections = new EffectSellection[0];
    public GameObject[] effectSellectionObjects;
    public Animator draw4Effect;
    float effectTime = 0.0f;
    bool isOnEffect = false;
    public SpriteRenderer progress;
    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animator>();
        for (int i = 0; i < effectSellections.Length; i++)
        {
            effectSellections[i].id = i;
            effectSellections[i].cardEffect = this;
        }
        if (progress != null)
        {
            progress.transform.localScale = new Vector3(0, 1, 1);
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (isOnEffect)
        {
            effectTime += Time.deltaTime;
            if (progress != null)
            {
                // The bar width grows linearly to 52 at the deadline; for example, with
                // maxTimeSellect of 10, after 5 seconds x is 26.
                progress.transform.localScale = new Vector3((effectTime / Common.maxTimeSellect) * 52, 1, 1);
            }
            if (effectTime > Common.maxTimeSellect)
            {
                // Only the master client times out and picks; other clients keep counting until
                // OnReceivedSellect clears the timer.
                if (PhotonNetwork.isMasterClient)
                {
                    // Random.Range with ints excludes the upper bound, so the index is valid
                    // whenever there is at least one selection.
                    OnSellect(Random.Range(0, effectSellections.Length));
                    isOnEffect = false;
                    effectTime = 0;
                }
            }
        }
    }

    public void OnEffect()
    {
        StartCoroutine(OnEffectCoroutine());
    }
    bool isSellect = false;
    IEnumerator OnEffectCoroutine()
    {
        isSellect = false;
        isOnEffect = true;
        effectTime = 0;
        anim.SetBool("Enable", true);
        // Waiting a frame lets the animator enter the new state before its length is read.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length);
        anim.SetBool("Enable", false);
        yield return new WaitForEndOfFrame();
        // With no options to choose from, the effect ends right after the intro.
        if (effectSellections.Length == 0)
        {

            DeckManager.instance.EndCardEffect();
            isOnEffect = false;
            effectTime = 0;
        }
        else
        {
            if (DeckManager.instance.activePlayer.playerType == PlayerType.AILocal)
            {
                yield return new WaitForSeconds(Random.Range(0.5f, 2f));
                OnSellect(Random.Range(0, effectSellections.Length));
            }
        }
    }

    public void OnSellect(int id)
    {
        // Only the first pick per effect goes through, so a timeout and an AI pick cannot both set
        // the color; the flag is cleared when the next effect starts.
        if (!isSellect)
        {
            isSellect = true;
            DeckManager.instance.SetCardColor((CardColor)id);
        }
    }

    public void OnReceivedSellect(int id)
    {
        // Stops the countdown so Update does not pick again.
        isOnEffect = false;
        effectTime = 0;
        StartCoroutine(OnSellectCoroutine(id));
    }

    IEnumerator OnSellectCoroutine(int id)
    {
        anim.SetBool("Sellect", true);
        effectSellectionObjects[id].GetComponent<Animator>().SetBool("Enable", true);
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(effectSellectionObjects[id].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
        anim.SetBool("Sellect", false);
        effectSellectionObjects[id].GetComponent<Animator>().SetBool("Enable", false);
        effectSellections[id].isSellect = false;
        yield return new WaitForEndOfFrame();
        // actionNumber is incremented before EndCardEffect runs.
        DeckManager.instance.actionNumber++;
        DeckManager.instance.EndCardEffect();
    }

    IEnumerator OnDraw4Effect()
    {
        // Plays the draw-four animation after a 0.1 second delay, then ends the effect the same
        // way.
        yield return new WaitForSeconds(0.1f);
        draw4Effect.SetBool("Enable", true);
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(draw4Effect.GetCurrentAnimatorStateInfo(0).length);
        draw4Effect.SetBool("Enable", false);
        yield return new WaitForEndOfFrame();
        DeckManager.instance.EndCardEffect();
    }
}
