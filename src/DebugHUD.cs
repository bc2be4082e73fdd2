/*
 * Runs only in the editor or in debug builds, and otherwise hides itself. Once a second it shows
 * the SpawnController's alive and total counts, adding " +++" while spawning is in progress, and
 * below them a text report from the Scheduler and the WorldGrid.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DebugHUD : MonoBehaviour
{
    public Text aliveObjects;
    public Text totalObjects;
    public Text otherText;

    /// <summary>
    /// Reused on every tick instead of building a new string.
    /// </summary>
    StringBuilder report = new StringBuilder();

    void Start()
    {
        if (Application.isEditor || Debug.isDebugBuild)
        {
            StartCoroutine(Updating());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    IEnumerator Updating()
    {
        // The first wait comes before SpawnController.Instance is read; that property is set in
        // SpawnController.Start.
        yield return new WaitForSeconds(1f);
        var controller = SpawnController.Instance;
        while (true)
        {
            yield return new WaitForSeconds(1f);
            string aliveStr = "Alive: " + controller.AliveCount;
            if (controller.IsSpawning)
            {
                aliveStr += " +++";
            }
            aliveObjects.text = aliveStr;
            totalObjects.text = "Total: " + controller.TotalCount;

            // Emptied by removing every character, so each tick's report starts blank.
            report.Remove(0, report.Length);
            Scheduler.Instance.BuildReport(report);
            WorldGrid.Instance.Report(report);
            report.AppendLine();

            otherText.text = report.ToString();
        }
    }
}
