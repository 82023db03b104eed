/*
 * Pairs a trigger box with a target transform. When the player enters, the box compares its
 * gravity, movement and facing vectors with the target box's. It passes the results, with the
 * target's gravity and movement, to PlayerControl.DoTeleport, then pushes the player along the
 * target's facing. Objects tagged Environement are moved straight to the target. In Tiler's editor
 * mode teleporting is off and the forward collider is on.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TeleBox : MonoBehaviour
{
    public int x;
    public int y;
    public Transform target;
    public Vector2 grav;
    public Vector2 mov;
    public Vector2 face;
    private TeleBox targetBox;
    private Color c;

    private Tiler tiler;

    private Collider2D bigcol;

    Color[] clr = { Color.red, Color.green, Color.blue, Color.cyan, Color.magenta, Color.yellow };

    // Use this for initialization
    void Start()
    {
        // Picks a random color from the list for this box.
        c = clr [Random.Range(0, clr.Length)];

        if (target)
            targetBox = target.gameObject.GetComponent<TeleBox> ();

        tiler = GameObject.Find ("Tiler").GetComponent<Tiler>();

        bigcol = transform.Find("forward").GetComponent<Collider2D>();
        // ExecuteInEditMode runs Start in the editor too, so the forward collider follows Tiler's
        // mode there as well.
        bigcol.enabled = tiler.isEditorMode;
    }
        
    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        if (c.CompareTag("Player") && target && !tiler.isEditorMode)
        {
            bool is_mov_equal = target.GetComponent<TeleBox>().mov.x == mov.x;
            bool is_coord_equal = target.GetComponent<TeleBox>().mov.y == mov.y;

			// A nonzero component may match either axis of the target: gravity (0,-1) against
			// target (-1,0) counts as equal, because -1 appears in both.
			bool is_grav_equal = ((grav.y == targetBox.grav.y || grav.y == targetBox.grav.x ) && grav.y != 0)
                        || ((grav.x == targetBox.grav.x || grav.x == targetBox.grav.y ) && grav.x != 0);

            bool is_face_equal;

			is_face_equal = ((face.x == targetBox.face.x || face.x == targetBox.face.y ) && face.x != 0)
                        || ((face.y == targetBox.face.y || face.y == targetBox.face.x ) && face.y != 0);

            // True when the facing and gravity checks agree, whether both match or both fail.
            bool is_gravity_equal = is_face_equal == is_grav_equal;

			c.GetComponent<PlayerControl>().DoTeleport(target, targetBox.grav, targetBox.mov, is_mov_equal, is_coord_equal, is_gravity_equal);
            c.GetComponent<PlayerControl>().ForceAdd(targetBox.face);
        }
        else if (c.CompareTag("Environement"))
        {
            // Keeps the object's own z, so its depth does not change.
            c.transform.position = new Vector3(target.position.x, target.position.y, c.transform.position.z);
        }
    }
}
