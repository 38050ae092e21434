/*
 * While updateAutomatically is set, writes the static HP and MP values from EscortStageDirector
 * into two text meshes every frame, as "HP:current/max". Clearing the flag leaves the last written
 * text in place.
 */
using UnityEngine;

public class ScottStats : MonoBehaviour
{
    public tk2dTextMesh healthText;
    public tk2dTextMesh manaText;

    public bool updateAutomatically = true;

    void Update()
    {
        if (updateAutomatically)
        {
            healthText.text = string.Format("HP:{0}/{1}", EscortStageDirector.scottHp, EscortStageDirector.maxScottHp);
            manaText.text = string.Format("MP:{0}/{1}", EscortStageDirector.scottMp, EscortStageDirector.maxScottMp);
        }
    }
}
