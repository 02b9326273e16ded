using UnityEngine;

public class PlayerEffect : MonoBehaviour
{
    Animator anim;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Both arguments are ignored; every trigger plays layer 0's Active state.
    /// </summary>
    public void OnEffect(Player p, PlayerEffectType effectName)
    {
        anim.Play("Active", 0);
    }
}
