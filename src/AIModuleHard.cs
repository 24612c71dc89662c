/*
 * Hard difficulty with no overrides; only its serialized settings can differ.
 */
using UnityEngine;

[RequireComponent(typeof(AIBase))]
public class AIModuleHard : AILevelModuleBase
{
    
}
