/*
 * Shows the red dot only while the right mouse button is held, checking the button again every
 * frame.
 */
using UnityEngine;

public class RedDot_example : MonoBehaviour
{
    public GameObject redDot;
    public bool isAiming;

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
        if (Input.GetKey(KeyCode.Mouse1))
        {
            isAiming = true;
        }
        else{
            isAiming = false;
        }

        if (isAiming)
        {
            // Each frame looks up the Renderer again, so redDot must carry a Renderer component.
            redDot.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            redDot.GetComponent<Renderer>().enabled = false;
        }
    }
}
