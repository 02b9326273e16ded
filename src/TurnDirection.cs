/*
 * Keeps a turn-direction indicator in step with DeckManager.gameDirection every frame, flipping it
 * for counterclockwise play. ChangeDirection only plays each crab Animator's Active state.
 */
using UnityEngine;

public class TurnDirection : MonoBehaviour
{
    public Animator[] crabs;

	void Start () {
	    
	}
	
	void Update () {
        if (DeckManager.instance.gameDirection == GameDirection.ClockWise)
            {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        }
        else
            {
            // Counterclockwise turns the indicator 180 degrees about Y and negates its z scale.
            transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            transform.localScale = new Vector3(1.2f, 1.2f, -1f);
        }	
	}

    public void ChangeDirection(GameDirection gameDirection)
    {
        for (int i =0;i< crabs.Length;i++)
            {
            crabs[i].Play("Active");
        }
    }


}
