/*
 * Keeps one persistent sound manager that plays pooled sound-effect objects and the main
 * background music. Awake makes the first instance the static m_Instiate, fills a stack of
 * inactive clones for each distinct prefab in the SoundProfil, and destroys any later instance.
 * PlaySound and PlayLoopSound pop or create a clone, detach and activate it, and set its volume to
 * the prefab's volume times soundVolume. StopSound returns a clone to its stack. Looping clones
 * are tracked by name in Dic_LoopSound, and Q_LoopSound records play order so StopFirstLoopSound
 * can stop the oldest.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


public class SoundManager : MonoBehaviour
{
    [SerializeField] 
    private SoundProfil soundProfil;
    /// <summary>
    /// The pool is keyed by prefab, not by sound name, so names sharing one prefab share one stack.
    /// </summary>
    public Dictionary<GameObject, Stack<GameObject>> Dic_SoundPool = new Dictionary<GameObject, Stack<GameObject>>();
    private Dictionary<string, GameObject> Dic_LoopSound = new Dictionary<string, GameObject>();
    private Queue<string> Q_LoopSound = new Queue<string>();

    [SerializeField]
    private List<AudioClip> StageBGM;

    public int soundPoolIndex;
    [Range(0f,1f)]
    public float soundVolume;
    private AudioSource MainBGMSource;

    public static SoundManager m_Instiate;



    #region Unity Msg
    private void Instiate()
    {
        if (m_Instiate == null)
        {
            m_Instiate = this;

            CreateSoundClonePool();
        }
        else
        {
            Destroy(gameObject);
            // A duplicate is destroyed before DontDestroyOnLoad is reached, so only the first
            // instance persists across scenes.
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    private void CreateSoundClonePool()
    {
        foreach (var item in soundProfil.Dic_Sound)
        {
            // The check skips prefabs already pooled, so two names mapping to the same prefab get
            // a single stack of soundPoolIndex clones.
            if (!Dic_SoundPool.ContainsKey(item.Value))
            {
                Stack<GameObject> stack = new Stack<GameObject>();

                for (int i = 0; i < soundPoolIndex; i++)
                {
                    CreateSoundClone(item.Value,stack);
                }

                Dic_SoundPool.Add(item.Value, stack);
            }
        }
    }

    public void ChangeMainBGM(AudioClip audioClip)
    {
        if (MainBGMSource == null)
        {
            MainBGMSource = GetComponent<AudioSource>();
        }

        MainBGMSource.clip = audioClip;
        MainBGMSource.Play();
    }



    // for Clone Create
    private GameObject CreateSoundClone(GameObject obj, Stack<GameObject> clonePool)
    {
        GameObject _clone = Instantiate(obj);
        _clone.SetActive(false);
        _clone.transform.parent = transform;
        // Clones take the prefab's name so that ChangeSound can find their base volume by looking
        // up Dic_Sound with the object name; that lookup matches only where the key equals the
        // prefab's name.
        _clone.name = obj.name;
        
        clonePool.Push(_clone);

        return _clone;
    }


    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        Instiate();
    }
    #endregion

    #region MainBGM

    private void Start()
    {
        if (MainBGMSource == null)
        {
            MainBGMSource = GetComponent<AudioSource>();
        }
    }

    public void ChangeMainBGM()
    {
        if (MainBGMSource == null)
        {
            MainBGMSource = GetComponent<AudioSource>();
        }
    }
    #endregion

    #region Play/Stop SFX
    public void ChangeSound(float volume)
    {
        soundVolume = volume;
        
    // Only objects tagged Sound are rescaled, and MainBGMSource must already be set, as Start or
    // ChangeMainBGM does.
    GameObject[] soundObjectArray = GameObject.FindGameObjectsWithTag("Sound");

        foreach(var item in soundObjectArray)
        {
            AudioSource itemAS = item.GetComponent<AudioSource>();
            GameObject preFabSource;
            soundProfil.Dic_Sound.TryGetValue(item.name, out preFabSource);
            if (preFabSource != null)
            {
                // Prefab volume 0.8 with soundVolume 0.5 gives 0.4; scaling always starts from the
                // prefab's volume, so repeated calls do not compound.
                itemAS.volume = soundVolume * preFabSource.GetComponent<AudioSource>().volume;
            }
        } 

        MainBGMSource.volume = soundVolume;

    }

    /// <summary>
    /// 해당 키를 가진 매개변수의 사운드를 재생합니다.
    /// </summary>
    public void PlaySound(string name)
    {
        GameObject clone;
        AudioSource audioSource;
        GameObject prefab;

        if (!soundProfil.Dic_Sound.TryGetValue(name, out prefab))
        {
            Debug.LogError("없지 않나 원본 SFX" + name);
            return;
        }

        if (Dic_SoundPool[prefab].Count > 0)
        {
            clone = Dic_SoundPool[prefab].Pop();
        }
        else
        {
            clone = CreateSoundClone(prefab, Dic_SoundPool[prefab]);
        }

        clone.transform.parent = null;
        clone.SetActive(true);
        audioSource = clone.GetComponent<AudioSource>();
        audioSource.volume = prefab.GetComponent<AudioSource>().volume * soundVolume;

        // The clone is returned through StopSound once the clip's length has passed, measured in
        // scaled time by WaitForSeconds.
        StartCoroutine(SoundCoroutine(audioSource.clip.length, name, clone, StopSound));
    }

    public void PlayLoopSound(string name, float loopTime)
    {
        GameObject clone;
        GameObject prefab;

        if (!soundProfil.Dic_Sound.TryGetValue(name, out prefab))
        {
            Debug.LogError("없지 않나 원본 SFX" + name);
            return;
        }

        if (Dic_SoundPool[prefab].Count > 0)
        {
            clone = Dic_SoundPool[prefab].Pop();
        }
        else
        {
            clone = CreateSoundClone(prefab, Dic_SoundPool[prefab]);
        }

        clone.transform.parent = null;
        clone.SetActive(true);
        AudioSource audioSource = clone.GetComponent<AudioSource>();
        audioSource.volume = prefab.GetComponent<AudioSource>().volume * soundVolume;
        // Looping clones have no timed return; they go back only through StopLoopSound,
        // StopFirstLoopSound or a later call for the same name.
        audioSource.loop = true;

        // Only the latest clone for a name is kept in Dic_LoopSound; an earlier one is stopped.
        // Every call adds the name to the queue.
        if (!Dic_LoopSound.ContainsKey(name))
        {
            Dic_LoopSound.Add(name, clone);
        }
        else
        {
            StopSound(name, Dic_LoopSound[name]);
            Dic_LoopSound[name] = clone;
        }
        
        Q_LoopSound.Enqueue(name);
    }

    private void StopSound(string name, GameObject obj)
    {
        Stack<GameObject> stack;
        // If the name's prefab has no stack, the object is destroyed instead of pooled.
        if (!Dic_SoundPool.TryGetValue(soundProfil.Dic_Sound[name], out stack))
        {
            Destroy(obj);
            return;
        }

        obj.SetActive(false);
        obj.transform.parent = transform;
        stack.Push(obj);
    }


    public void StopLoopSound(string name)
    {
        // The name must currently be in Dic_LoopSound, or the indexer throws KeyNotFoundException.
        StopSound(name,Dic_LoopSound[name]);
        Dic_LoopSound.Remove(name);
    }

    public void StopFirstLoopSound()
    {
        if(Q_LoopSound.Count > 0)
        {
            // A name is queued once per PlayLoopSound call, so playing A twice queues A twice; the
            // first dequeue stops the current A clone, and the second finds no entry and does
            // nothing.
            string name = Q_LoopSound.Dequeue();
            GameObject loopClone;
            // The entry is removed from Dic_LoopSound, as in StopLoopSound.
            if (Dic_LoopSound.TryGetValue(name, out loopClone))
            {
                StopSound(name, loopClone);
                Dic_LoopSound.Remove(name);
            }
        }
    }




    private IEnumerator SoundCoroutine(float soundLength, string name, GameObject clone, System.Action<string, GameObject> callback)
    {
        yield return new WaitForSeconds(soundLength);
        callback(name, clone);
    }

    private IEnumerator LoopSoundCoroutine(float looptime,string name ,System.Action<string> callback)
    {
        yield return new WaitForSeconds(looptime);
        // After the first wait the callback runs every looptime indefinitely, until the coroutine
        // is stopped or the manager is destroyed.
        while(true)
        {
            callback(name);
            yield return new WaitForSeconds(looptime);
        }
    }
    #endregion
}
