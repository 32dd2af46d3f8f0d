using UnityEngine;

/// <summary>
/// Scrolls the texture of a time capsule's portal. The capsule of the player's own team is
/// marked as home and tinted.
/// </summary>
public class TextureScroll : MonoBehaviour
{
    public Vector2 speed = new Vector2(0f, 0.5f);

    public Color myZoneColor = Color.green;

    public bool isMyZone;

    private Material material;

    protected void Awake()
    {
        material = GetComponent<Renderer>().material;
    }

    protected void Update()
    {
        material.mainTextureOffset += speed * Time.deltaTime;
    }

    public void SetItAsMyZone()
    {
        isMyZone = true;
        material.color = myZoneColor;
    }
}
