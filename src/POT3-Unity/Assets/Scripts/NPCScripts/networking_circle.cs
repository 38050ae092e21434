using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkingCircle : MonoBehaviour
{
    public NetworkingCircle()
    {

    }

    private void Start()
    {

    }

    private void Update()
    {

    }
}
