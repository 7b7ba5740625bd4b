/*
 * Exposes the TrailRenderer that Snowball clears and layers per player.
 */
using UnityEngine;

public class SnowballTrail : MonoBehaviour
{

    public TrailRenderer trailRenderer;
}
