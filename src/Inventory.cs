/*
 * Declares an empty component with no fields or methods; ContainerUI holds references to it.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
}
