/*
 * Runs a looping highlight chase over a row of color tweens. Each pass tints the current sprite
 * toward m_toColor, waits m_wait, moves the index cyclically (backward when m_reverse is set) and
 * plays that same sprite back over m_back. Update starts a pass only when none is running, so one
 * coroutine runs at a time.
 */
using System.Collections;
using UnityEngine;

public class UI_Flow : MonoBehaviour
{
    public TweenColor[] m_sprites;
    private int m_count = 0;
    private int m_current = 0;
    private bool m_bAnimating = false;
    public bool m_reverse;
    public Color m_fromColor;
    public Color m_toColor;

    [Range(0.1f, 3f)]
    public float m_to = 0.3f;
    [Range(0.1f, 3f)]
    public float m_wait = 0.3f;
    [Range(0.1f, 3f)]
    public float m_back = 0.3f;

    void Start()
    {
        m_count = m_sprites.Length;
        if (m_reverse)
        {
            // In reverse the chase starts from the last sprite.
            m_current = m_count - 1;
        }
        else
        {
            m_current = 0;
        }
        m_bAnimating = false;
    }
    void Update()
    {
        if (m_bAnimating)
        {
            return;
        }
        StartCoroutine(Anim());
    }

    IEnumerator Anim()
    {
        m_bAnimating = true;
        // Captured before the index moves, so the reverse tween plays on the sprite that was just
        // lit.
        var sprite = m_sprites[m_current];
        sprite.from = m_fromColor;
        sprite.to = m_toColor;
        sprite.duration = m_to;
        sprite.PlayForward();
        yield return new WaitForSeconds(m_wait);
        if (m_reverse)
        {
            // Adding m_count keeps the result non-negative: with 5 sprites, 0 becomes (0 - 1 + 5)
            // % 5 = 4.
            m_current = (m_current - 1 + m_count) % m_count;
        }
        else
        {
            m_current = (m_current + 1) % m_count;
        }
        sprite.duration = m_back;
        sprite.PlayReverse();
        // Cleared without waiting for the reverse tween, so the next sprite lights while this one
        // fades back.
        m_bAnimating = false;
    }
}
