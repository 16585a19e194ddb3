/*
 * Component that only stores a vehicle's camera view settings: a look-at and a driver view
 * transform, plus distance, height and damping values.
 */
using UnityEngine;

namespace EVP
{
  public class VehicleViewConfig : MonoBehaviour
  {
    public Transform lookAtPoint;
    public Transform driverView;

    public float viewDistance = 10f;
    public float viewMinHeight;
    public float viewHeight = 3.5f;
    public float viewDamping = 3f;
    public float viewMinDistance = 3.8f;
  }
}
