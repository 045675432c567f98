using UnityEngine;

// A CPU soldier of the single player levels; its name is the one a blast reports (GrenadeFrag)
public class SoldierSmartAI : MonoBehaviour
{
	public string CPUName;
}
