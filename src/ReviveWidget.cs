/*
 * An empty component class with no fields or methods.
 */
using UnityEngine;

namespace Weltavex
{
    public class ReviveWidget : MonoBehaviour
    {
    }
}
