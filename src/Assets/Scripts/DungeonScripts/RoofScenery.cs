/*
 * Builds rooftop scenery: it places one building exterior and scatters city-light objects as its
 * own children over a rectangle, skipping spots over the dungeon grid. startLightsOut later
 * switches those lights off, one per frame.
 */
using UnityEngine;
using System.Collections;

public class RoofScenery : MonoBehaviour {
    public GameObject buildingExteriorPrefab;
    public GameObject cityLightsPrefab;
    public int numCityLights = 200;
    public float minX = -12.8f;
    public float maxX = 34.8f;
    public float minY = -5.7f;
    public float maxY = 25.6f;

    void Start()
    {
        // Offsets the building 3 units down and 11 units right of the dungeon manager.
        Instantiate(buildingExteriorPrefab, DungeonManager.instance.transform.position - Vector3.up * 3f + Vector3.right * 11f, Quaternion.identity);
        
        for (int i = 0; i < numCityLights; i++)
        {
            // Snaps to a 0.3 grid by flooring; for example, 5.0 / 0.3 = 16.67, which floors to 16
            // and gives x = 4.8. Y snaps the same way to multiples of 0.5.
            float newX = Mathf.FloorToInt(Random.Range(minX, maxX) / 0.3f) * 0.3f;
            float newY = Mathf.FloorToInt(Random.Range(minY, maxY) / 0.5f) * 0.5f;
            // Keeps a light only if it falls outside the grid area, so fewer than numCityLights
            // lights usually appear.
            if (newX < 1.5f || newX > DungeonManager.instance.transform.position.x + 2f * (DungeonManager.instance.gridWidth-1) + 0.5f || newY < 0f || newY > DungeonManager.instance.transform.position.y + 2f * (DungeonManager.instance.gridHeight))
            {
                GameObject cityLight = GameObject.Instantiate(cityLightsPrefab) as GameObject;
                cityLight.transform.parent = this.transform;
                cityLight.transform.position = new Vector3(newX, newY, 0f);
            }
        }
    }

    public void startLightsOut()
    {
        StartCoroutine(doLightsOut());
    }

    protected IEnumerator doLightsOut()
    {
        // Only children of this object are affected, which are the lights placed in Start.
        foreach (Transform child in this.transform)
        {
            child.gameObject.SetActive(false);
            yield return 0;
        }
    }
}
