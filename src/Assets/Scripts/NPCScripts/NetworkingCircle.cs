/*
 * Component with no behaviour: Start and Update are empty.
 */
using UnityEngine;

public class NetworkingCircle : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }
}
