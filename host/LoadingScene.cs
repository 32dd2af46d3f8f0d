using UnityEngine;

/// <summary>
/// The "loading" scene: LoadingManager reads the map file, computes its light and opens the game.
/// </summary>
public static class LoadingScene
{
    public static void Build()
    {
        Transform canvas = Ui.Canvas("LoadingCanvas").transform;
        LoadingManager loading = Ui.Object(canvas, "Loading").AddComponent<LoadingManager>();
        loading.loadedAmount = Ui.Text(canvas, "LoadedAmount", "LOADING");
        loading.background = Ui.Image(canvas, "Background");
        loading.backgrounds = Art.Sprites("loading_background", 4);
    }
}
