/*
 * Starts, on request, a coroutine that waits as many scaled seconds as the assigned video's
 * length; the player comes from the inspector or this GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class CutSceneMove : MonoBehaviour
{
    [SerializeField]
    VideoPlayer cutScene;

    private void Start()
    {
        if (cutScene == null)
        {
            cutScene = GetComponent<VideoPlayer>();
        }
    }
    public void MoveStartScene()
    {
        StartCoroutine(PlayerVideo());
    }

    IEnumerator PlayerVideo()
    {
        yield return new WaitForSeconds((float)cutScene.length);
    }
}
