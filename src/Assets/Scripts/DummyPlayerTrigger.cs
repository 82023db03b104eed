/*
 * When a Player-tagged collider enters this trigger, tells its PlayerDummy to move in the
 * configured direction.
 */
using UnityEngine;

public class DummyPlayerTrigger : MonoBehaviour {

    public int direction;

    void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.gameObject.CompareTag("Player"))
        {
            collision.gameObject.GetComponent<PlayerDummy>().MoveTo(direction);
        }

    }

}
