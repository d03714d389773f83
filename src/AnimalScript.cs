/*
 * Holds references to an animal's AI brain, wander script and NavMeshAgent. Every method body is
 * empty, so the class does nothing by itself.
 */
using UnityEngine;
using UnityEngine.AI;
using MalbersAnimations.Controller;
using MalbersAnimations.Controller.AI;
using MalbersAnimations;
using MalbersAnimations.Conditions;
using Mirror;

public class AnimalScript : MonoBehaviour
{
    public MalbersAnimations.Controller.AI.MAnimalBrain brain;
    public AnimalWanderScript wanderScript;
    public NavMeshAgent agent;
    bool hasAuth;

    void Start()
    {
        
    }

    void Update()
    {
    }

    void OnChangeAuthority()
    {

    }

}
