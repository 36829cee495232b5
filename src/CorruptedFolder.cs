using UnityEngine;

public class CorruptedFolder : MonoBehaviour
{
    public Sprite red;
    public Sprite blue;
    private SpriteRenderer sr;

    // Switches deadliness of corrupted folders every "switchTime" sec.
    private bool deadly = true;
    public float switchTime;
    public float offset;
    private float timer;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        // The first switch comes after switchTime minus offset seconds, so folders with different
        // offsets toggle out of step.
        timer = switchTime - offset;
    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            sr.sprite = deadly ? blue : red;
            // Deadly is read back from the sprite just set, so red always means deadly and blue
            // harmless.
            deadly = (sr.sprite == red);
            timer = switchTime;
        }
    }

    public bool isDeadly()
    {
        return deadly;
    }
}
