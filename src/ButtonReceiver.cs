/*
 * Lets a button name its own target for OnButtonPressed messages.
 */
using UnityEngine;

public class ButtonReceiver : MonoBehaviour {

	public GameObject msgReceiver;

}
