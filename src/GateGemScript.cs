/*
 * Opens a gate once the player holds enough gems on the gate's own level. Each frame checks the
 * inventory, and once the condition holds it spawns the gateOpen prefab at the same place under
 * the same parent. It then deactivates itself, which stops the check.
 */
using UnityEngine;

public class GateGemScript : MonoBehaviour
{
    public CharacterInventory characterInventory;
    public GameObject gateOpen;
    public int gemsRequired = 2;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    void Update()
    {
        if (characterInventory.gemsHeld >= gemsRequired && characterInventory.currentLevel == levelGateIsIn())
        {
            // With gemsRequired at 0 the gate opens without a sound as soon as the player is on
            // its level.
            if (gemsRequired != 0)
            {
                CharacterSounds.Instance.PlayGateOpen();
            }

            var newOpenGate = Instantiate(gateOpen);

            newOpenGate.transform.SetParent(transform.parent);
            newOpenGate.transform.position = transform.position;

            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Walks up the ancestors until a name contains "Level" and parses the second space-separated
    /// word: "Level 3" gives 3.
    /// </summary>
    int levelGateIsIn()
    {
        GameObject testMe = transform.parent.gameObject;
        while (!testMe.name.Contains("Level")) { testMe = testMe.transform.parent.gameObject; };
        return int.Parse(testMe.name.Split(" ")[1]);
    }
}
