/*
 * Overlay that rewrites a text with MemoryReport's report once per second. The first instance
 * becomes the static instance and survives scene loads. Later instances still run their own
 * refresh loop.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIMemoryReporter : MonoBehaviour
{

    public Text textObj;

    static UIMemoryReporter instance;

    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    void Start()
    {
        if (instance == this)
        {
            DontDestroyOnLoad(gameObject);
        }
        StartCoroutine(UpdateCR());
    }

    IEnumerator UpdateCR()
    {
        // Runs as long as this object lives. While MemoryReport.Instance is null it just waits a
        // second and checks again.
        while (true)
        {
            if (MemoryReport.Instance == null)
            {
                yield return new WaitForSeconds(1);
                continue;
            }

            if (textObj != null)
            {
                textObj.text = MemoryReport.Instance.GetReport();
            }

            yield return new WaitForSeconds(1);
        }
    }
}
