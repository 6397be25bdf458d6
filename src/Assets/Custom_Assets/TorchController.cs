using UnityEngine;

public class TorchController : MonoBehaviour
{
    public int torchCount = 0; // Number of torches held

    public void AddTorches(int amount)
    {
        torchCount += amount;
    }
}
