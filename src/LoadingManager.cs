/*
 * Drives the loading scene. It shows a background chosen by game age and discards any map kept
 * from an earlier game. It then imports the chosen map from Resources and keeps it alive across
 * the scene change. Sunlight is computed when needed, and then the game scene loads.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mivalix;
using UnityEngine.UI;

public class LoadingManager : MonoBehaviour
{
    public Text loadedAmount;

    public Image background;

    public Sprite[] backgrounds;

    private void Start()
    {
        // Time.timeScale persists across scene loads, so this restores normal speed for everything
        // that follows.
        Time.timeScale = 1f;
        CustomizeByAge();

        if (Map.instance != null)
        {
            Destroy(Map.instance.gameObject);
        }

        StartCoroutine(LoadMap(Prefs.GetInt("Map")));
    }

    private void CustomizeByAge()
    {
        // The Constants.game value indexes backgrounds, so the array needs one sprite per value.
        background.sprite = backgrounds[(int)Constants.game];
    }

    private IEnumerator LoadMap(int mapID)
    {
        ResetMap();
        // Destroy takes effect at the end of the frame, so waiting one frame clears the old map
        // before the import.
        yield return null;

        // Load asset
        var fileContents = Resources.Load<TextAsset>("Maps/" + Constants.game.ToString() + "/map_" + mapID);
        // Reads the TextAsset at Maps/<game>/map_<id> in Resources.
        MapLoader.Import(fileContents.bytes);
        yield return null;

        // Store
        var map = Map.instance;
        // Keeps the imported map through the switch to the game scene.
        DontDestroyOnLoad(map);

        // Lightmap
        bool isOnline = Prefs.GetBool("IsOnline", true);
        bool isNewRoom = Prefs.GetBool("IsNewRoom", true);

        // Sunlight is computed when playing offline or creating a room; joining an existing online
        // room skips it. Both flags default to true.
        if (!isOnline || isNewRoom)
        {
            MapLightComputer.ComputeSunLight(null, SunLightmap.instance, map);
        }

        SceneManager.LoadScene("game");
    }

    private IEnumerator LoadNewScene()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("game");

        while (!async.isDone)
        {
            float progress = 99 + async.progress * 3;
            SetCompletionText(progress);
            yield return null;
        }
    }

    private void ResetMap()
    {
        GameObject originalMap = GameObject.Find("Map");

        if (originalMap != null)
        {
            Destroy(originalMap);
        }
    }

    private void SetCompletionText(float percentage)
    {
        // Clamps to 0–100 and truncates, so 57.8 shows as LOADING 57%.
        this.loadedAmount.text = "LOADING " + (int)Mathf.Clamp(percentage, 0f, 100f) + "%";
    }
}
