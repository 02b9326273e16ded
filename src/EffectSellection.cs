/*
 * Lets the local active player pick one effect option by clicking: OnMouseUp passes this option's
 * id to cardEffect once, then ignores later clicks.
 */
using UnityEngine;

public class EffectSellection : MonoBehaviour
{
    [HideInInspector]
    public int id;
    [HideInInspector]
    public CardEffect cardEffect;

    [HideInInspector]
    public bool isSellect = false;

    private void OnMouseUp()
    {
        if(!isSellect && DeckManager.instance.activePlayer.playerType == PlayerType.Local)
        {
            cardEffect.OnSellect(id);
            isSellect = true;

        }
    }


}
