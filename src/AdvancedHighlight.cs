/*
 * Adds a gradient glow to Highlight that sweeps across its sprite renderers, with a static counter
 * shared by every instance limiting how many sweep at once. ShowAdvancedMaterial puts the advanced
 * material in place at the start offset and starts the Glow coroutine. Glow waits a random time,
 * sweeps the gradient, then schedules the next cycle. HideAdvancedMaterial stops that coroutine,
 * returns this instance's slot in the counter and restores the inherited highlight material.
 */
using System;
using System.Collections;
using Level;
using UnityEngine;
using Random = UnityEngine.Random;

public class AdvancedHighlight : Highlight
{
    [SerializeField] private Material _advancedMaterial;
    [SerializeField] private Renderer _boundingRenderer;
    [SerializeField] private float _gradientOpacity;
    [SerializeField] private Vector2 _gradientTiling;
    [SerializeField] private float _gradientRotation;
    /// <summary>
    /// Number of sweeps running across all instances: Glow raises and lowers it, and
    /// HideAdvancedMaterial lowers it when a sweep is cut off.
    /// </summary>
    public static int ConcurrentGlows = 0;

    private Coroutine _glowCoroutine;
    /// <summary>
    /// True only while this instance's sweep holds a slot in ConcurrentGlows, so stopping mid-sweep
    /// gives the slot back exactly once.
    /// </summary>
    private bool _glow;
    private static readonly int Offset = Shader.PropertyToID("_Offset");
    private static readonly int Opacity = Shader.PropertyToID("_Opacity");
    private static readonly int GradientTiling = Shader.PropertyToID("_Gradient_tiling");
    private static readonly int GradienOffset = Shader.PropertyToID("_Gradien_offset");
    private static readonly int Rotation = Shader.PropertyToID("_Rotation");
    private static readonly int Tiling = Shader.PropertyToID("_Tiling");

    protected override void Awake()
    {
        base.Awake();
    }

    private void ShowAdvancedMaterial()
    {
        var gradientOffset = new Vector4(0, -10, 0, 0);
        UpdateGlow(gradientOffset);
        _glowCoroutine = StartCoroutine(Glow());
    }

    private void HideAdvancedMaterial()
    {
        if (_glow)
        {
            ConcurrentGlows--;
            _glow = false;
        }
        StopCoroutine(_glowCoroutine);
        
        foreach (var spriteRenderer in Renderers)
        {
            spriteRenderer.material = HighlightMaterial;
        }
    }

    private IEnumerator Glow()
    {
        var wait = new WaitForSeconds(15);
        var waitForEndOfFrame = new WaitForEndOfFrame();
        // A random start delay spreads instances apart; after it, the loop polls every 15 seconds
        // until the shared count is three or less.
        yield return new WaitForSeconds(Random.Range(5f, 30f));
        while (ConcurrentGlows > 3)
        {
            yield return wait;
        }

        ConcurrentGlows++;
        _glow = true;
        var gradientOffset = new Vector4(0, -10, 0, 0);
        // Moves 0.4 per frame from -10 to 10, so one sweep lasts 50 frames.
        while (gradientOffset.y < 10)
        {
            yield return waitForEndOfFrame;
            gradientOffset.y += 0.4f;
            UpdateGlow(gradientOffset);
        }

        _glow = false;
        ConcurrentGlows--;
        
        yield return new WaitForSeconds(Random.Range(20f, 30f));
        // Stores the new cycle's handle so HideAdvancedMaterial stops the running cycle, not the
        // one that just finished.
        _glowCoroutine = StartCoroutine(Glow());
    }

    private void UpdateGlow(Vector4 gradientOffset)
    {
        foreach (var spriteRenderer in Renderers)
        {
            // Reading material after this assignment gives each renderer its own instance, so the
            // per-sprite values below stay separate.
            spriteRenderer.material = _advancedMaterial;
            var bounds = _boundingRenderer.bounds;
            var spriteBounds = spriteRenderer.bounds;
            // Tiling is the sprite's share of the bounding size: a sprite 2 wide in bounds 8 wide
            // gets 0.25, and centring then gives an offset of 0.375.
            var tiling = new Vector2(spriteBounds.size.x / bounds.size.x, spriteBounds.size.y / bounds.size.y);
            spriteRenderer.material.SetVector(Tiling, tiling);
            var offset = new Vector2();
            offset.x = (1 - tiling.x) / 2;
            offset.y = (1 - tiling.y) / 2;
            // Shifts by the centre distance in sprite widths, scaled by tiling: a sprite 2 right
            // of the bounds centre gets 0.375 + 0.25 = 0.625.
            offset.x -= (_boundingRenderer.bounds.center.x - spriteBounds.center.x) / spriteBounds.size.x * tiling.x;
            offset.y -= (_boundingRenderer.bounds.center.y - spriteBounds.center.y) / spriteBounds.size.y * tiling.y;
            spriteRenderer.material.SetVector(Offset, offset);
            spriteRenderer.material.SetFloat(Opacity, _gradientOpacity);
            spriteRenderer.material.SetVector(GradientTiling, _gradientTiling);
            spriteRenderer.material.SetVector(GradienOffset, gradientOffset);
            spriteRenderer.material.SetFloat(Rotation, _gradientRotation);
        }
    }

    protected override void StartHighlight()
    {
        base.StartHighlight();
    }

    protected override void StopHighlight()
    {
        base.StopHighlight();
    }
}
