/*
 * A ButtonWidget subclass that adds no behaviour, since its Start and Update are empty.
 */
using UnityEngine;

public class VV_Reward : ButtonWidget
{
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
