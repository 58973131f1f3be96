/*
 * Its Start and Update are empty, so the component adds no behavior.
 */
using UnityEngine;

public class ScrollRectSnap : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }

}
