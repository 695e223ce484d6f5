/*
 * Tints every child MeshRenderer with baseColor, then pulses their alpha together.
 */
using UnityEngine;

public class MeshGlow : MonoBehaviour
{
    private MeshRenderer[] glowRenderers;
    public Color baseColor = Color.blue;

    // Use this for initialization
    private void Awake()
    {
        glowRenderers = GetComponentsInChildren<MeshRenderer>();
        for(int i = 0; i < glowRenderers.Length; i++)
        {
            glowRenderers[i].material.color = baseColor;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // The first renderer's color is the template, so at least one child renderer is needed;
        // alpha runs from 0 to 1 on sin(3t), a cycle of about 2.1 seconds.
        Color color = glowRenderers[0].material.color;
        color.a = Mathf.Sin(Time.time * 3) * 0.5f + 0.5f;
        for (int i = 0; i < glowRenderers.Length; i++)
        {
            glowRenderers[i].material.color = color;
        }
    }
}
