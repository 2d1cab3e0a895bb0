// Device stand-in: the frame-rate overlay component; enabling it shows nothing here.
using UnityEngine;

public class FPSGraphC : MonoBehaviour
{
}
