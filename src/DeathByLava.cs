using UnityEngine;

public class DeathByLava : MonoBehaviour
{
    BoxCollider collider;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        collider = gameObject.AddComponent<BoxCollider>();
        Vector3 totalSizeAdd = new Vector3(0, 0.1f, 0);
        collider.size += totalSizeAdd;
        collider.isTrigger = true;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            CharacterInventory characterInventory = other.gameObject.GetComponent<CharacterInventory>();

            if (characterInventory.isDead) return;

            CharacterSounds.Instance.PlayDeath();
            GameObject target = other.gameObject;
            Animator animator = target.GetComponent<Animator>();
            if (animator == null) { return; }

            int animationToBePlayed = Animator.StringToHash("Base Layer.PlayerDeath");
            animator.Play(animationToBePlayed);
            characterInventory.isDead = true;
        }
    }
}
