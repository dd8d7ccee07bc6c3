/*
 * Declares an enemy character that adds nothing to what Character provides.
 */
using UnityEngine;


public class AbyssEnemyBoss : Character
{
}
