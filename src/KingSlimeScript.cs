/*
 * Adds nothing to BossScript; this boss uses the base class behaviour as is.
 */
using UnityEngine;

public class KingSlimeScript : BossScript
{
}
