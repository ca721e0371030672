/*
 * Debug input: pressing O raises the assigned scrollbar's value by 0.1 and pressing P lowers it by
 * 0.1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestScrollTest : MonoBehaviour
{
    public Scrollbar bar;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.O))
        {
            bar.value += 0.1f;
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            bar.value -= 0.1f;
        }
    }
}
