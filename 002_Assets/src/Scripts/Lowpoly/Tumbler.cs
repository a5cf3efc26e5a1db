/*
 * Each frame eases its local z rotation toward currTarg quarter turns while keeping x and y;
 * currTarg 2 aims at 180 degrees, and 5 at 450, the same as 90.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class Tumbler : MonoBehaviour
{
    public List<TextMeshPro> allText = new List<TextMeshPro>();
    public List<string> allStrings = new List<string>();

    public int currTarg;

    public bool isSelected;

    // Update is called once per frame
    void Update()
    {
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, currTarg * 90), Time.deltaTime * 15f);
    }




}
