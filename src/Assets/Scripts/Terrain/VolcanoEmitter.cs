/*
 * Drives one volcano eruption. StartEmit turns on the fire effects and opens a 30 second window.
 * During that window Update launches a lava chunk every 0.5 to 2 seconds. After the window the
 * particle systems stop, and 10 seconds later the fire object is hidden. Awake expects a child
 * EmitterPos holding a fire_fx child.
 */
using UnityEngine;

public class VolcanoEmitter : MonoBehaviour
{
    public bool debugStart = false;
    GameObject fireFX;
    public GameObject lavaPrefab;

    const int yForce = 1100;

    bool started = false;
    float emitEndTime;
    float deactivateFXTime;
    float nextEmitTime;

    Transform emitPos;

    AudioSource audioSource;
    public AudioClip emitSound;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // Replaces any prefab set in the inspector.
        lavaPrefab = (GameObject)Resources.Load("Prefabs/World/LavaChunk");
        emitPos = transform.Find("EmitterPos");
        fireFX = emitPos.Find("fire_fx").gameObject;
    }

    public void StartEmit()
    {
        started = true;
        emitEndTime = Time.time + 30.0f;
        deactivateFXTime = emitEndTime + 10.0f;

        fireFX.SetActive(true);
        ParticleSystem[] pss = fireFX.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < pss.Length; i++)
        {
            pss[i].Play();
        }
    }

    private void SetNextEmitTime()
    {
        nextEmitTime = Time.time + Random.Range(0.5f, 2.0f);
    }

    private void Update()
    {
        if (debugStart)
        {
            debugStart = false;
            StartEmit();
        }

        //deactivate fire
        if (!started && fireFX.activeSelf && Time.time > deactivateFXTime)
        {
            fireFX.SetActive(false);
        }

        if (!started)
        {
            return;
        }

        // nextEmitTime starts at 0, so the first eruption launches a chunk on its first frame.
        if (Time.time > nextEmitTime)
        {
            SetNextEmitTime();
            DoEmit();
        }

        if (Time.time > emitEndTime)
        {
            Debug.Log("stopping ps!");
            started = false;
            ParticleSystem[] pss = fireFX.GetComponentsInChildren<ParticleSystem>();
            if (pss != null)
            {
                for (int i = 0; i < pss.Length; i++)
                {
                    pss[i].Stop();
                }
            }
        }
    }

    private void DoEmit()
    {
        GameObject chunkObj = Instantiate(lavaPrefab, emitPos.position, Random.rotation);

        chunkObj.transform.SetParent(GameController.GetDynamicObjectParentRef());

        Vector2 rngVec2 = Random.insideUnitCircle;
        float x = rngVec2.x * 550.0f;
        float z = rngVec2.y * 550.0f;

        // Integer range: 1100 / 4 = 275, so the upward impulse is a whole number from 275 to 1099.
        // The horizontal part reaches up to 550 in any direction.
        float y = Random.Range(yForce / 4, yForce);

        Vector3 force = new Vector3(x, y, z);

        Rigidbody chunk = chunkObj.GetComponent<Rigidbody>();
        chunk.AddForce(force, ForceMode.Impulse);

        audioSource.PlayOneShot(emitSound);
    }
}
