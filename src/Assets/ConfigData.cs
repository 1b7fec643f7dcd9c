/*
 * Holds six key codes as static private fields on a component: up, down, left, right, interact and
 * jump.
 */
using UnityEngine;

public class ConfigData : MonoBehaviour
{
    [SerializeField] static private KeyCode upKeyCode;
    [SerializeField] static private KeyCode downKeyCode;
    [SerializeField] static private KeyCode leftKeyCode;
    [SerializeField] static private KeyCode rightKeyCode;
    [SerializeField] static private KeyCode InteractKeyCode;
    [SerializeField] static private KeyCode JumpKeyCode;
}
