/*
 * Declares no members of its own and acts just as TutorialTrigger.
 */
using VelvaBex.RunTime;
using UnityEngine;
using UnityEngine.Events;


public class TutorialMissionTrigger : TutorialTrigger
{
   
}
