/*
 * Makes a physics ball wander and hop by itself. Start caches the Rigidbody2D, spawns one jump
 * particle system from the prefab and starts two endless coroutines. Moving pushes and spins the
 * body through MoveTo in a random direction for a random time. Jumping applies forceJump at random
 * intervals. The collision callbacks keep _floorPos current, so each jump's particles play there,
 * aimed at the ball.
 */
using UnityEngine;
using System.Collections;

public class PlayerDummy : MonoBehaviour
{
    private Rigidbody2D rb;
    private Vector2 _moveVector = new Vector2(1f, 0f);
    private ParticleSystem partJump;
    private Vector2 _floorPos;

    private int moveDirection;

    public Vector2 forceJump;
    public float forceMove;
    public float forceSpin;
    public GameObject prefabJumpParticles;
    public float stayFactor;

    public float timeJumpMin;
    public float timeJumpMax;

    public float timeRunMin;
    public float timeRunMax;

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        partJump = Instantiate(prefabJumpParticles).GetComponent<ParticleSystem>();

        StartCoroutine(Moving());
        StartCoroutine(Jumping());
    }

    void Jump()
    {
        rb.AddForce(forceJump);

        partJump.transform.position = _floorPos;
        partJump.transform.LookAt(transform);
        partJump.Play();
    }

    void MoveTo()
    {
        // Stops pushing once the spin is fast enough: with forceSpin 50, an angular velocity above
        // 5 degrees per second in either direction blocks both force and torque.
        if (Mathf.Abs( rb.angularVelocity*10) > forceSpin)
            return;

        rb.AddForce(_moveVector * moveDirection * forceMove * Time.deltaTime);
        // The torque sign is opposite the direction, so moving right (1) spins clockwise;
        // direction 0 adds no force and no torque.
        rb.AddTorque(forceSpin * -moveDirection * Time.deltaTime);
    }

    //-1 left, 1 right
    public void MoveTo(int direction)
    {
        moveDirection = direction;
        MoveTo();
    }

    void OnCollisionStay2D(Collision2D cl)
    {
        DetectJumpingSurface(cl);
    }

    void OnCollisionEnter2D(Collision2D cl)
    {
        DetectJumpingSurface(cl);
    }

    private void DetectJumpingSurface(Collision2D cl)
    {
        foreach (ContactPoint2D point in cl.contacts)
        {
            // This is the midpoint between this ball and the other collider's transform, not the
            // contact point, so every contact gives the same value; z is dropped by the Vector2
            // conversion.
            _floorPos = transform.position + (cl.transform.position - transform.position) * 0.5f;
        }
    }

    private IEnumerator Moving()
    {
        while (true)
        {
            float timer = 0;
            float timeMove = Random.Range(timeRunMin, timeRunMax);

            // Integer Random.Range excludes the max, so the direction is -1, 0 or 1.
            MoveTo(Random.Range(-1, 2));

            // Each pass spans two frames and adds both deltas to timer, but pushes only on the
            // first, so force is applied every other frame.
            while (timer < timeMove)
            {
                timer += Time.deltaTime;
                MoveTo();
                yield return null;
                timer += Time.deltaTime;
                yield return null;
            }
            yield return null;
        }
    }

    private IEnumerator Jumping()
    {
        while (true)
        {
            // Jumps fire on the timer alone, with no check that the ball is on the floor.
            yield return new WaitForSeconds(Random.Range(timeJumpMin, timeJumpMax));
            Jump();
            yield return null;
        }
    }
}
