/*
 * Adds nothing to TutorialTrigger and behaves exactly like its base.
 */
using UnityEngine;


public class TutorialAttackMission : TutorialTrigger
{
    
}
