/*
 * Impossible difficulty level that adds nothing to the base AI behaviour.
 */
using UnityEngine;

public class AIModuleImpossible : AILevelModuleBase
{
    
}
