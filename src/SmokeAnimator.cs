/*
 * Scrolls a material's texture sideways at a constant rate, starting from a random offset, to
 * animate smoke.
 */
using UnityEngine;

public class SmokeAnimator : MonoBehaviour {

    public float speed = 0.3f;

    private Material m;
    private Vector2 offset;

    void Start()
    {
        m = renderer.material;
		offset = new Vector2(Random.value, 0);
        m.mainTextureOffset = offset;
		m.renderQueue++;
    }

    void FixedUpdate()
    {
        offset.x -= Time.deltaTime * speed;
        m.mainTextureOffset = offset;
        // Wrapping keeps x from drifting ever more negative; for example, -0.1 becomes 0.9.
        if(offset.x < 0)
        {
            offset.x = 1 + offset.x;
        }
    }
}
