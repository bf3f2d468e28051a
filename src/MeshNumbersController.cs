/*
 * Shows an integer with a row of digit sprites. Each sprite is set to the sprite named by the
 * matching character of the number's text.
 */
using UnityEngine;

public class MeshNumbersController : MonoBehaviour {

    public Transform NumbersParent;

    public tk2dBaseSprite[] Numbers;

    public int DigitOffset = 12;

    public void  SetNumber(int targetNumber) {
        char[] digits = targetNumber.ToString().ToCharArray();

        if (digits.Length <= Numbers.Length) {
            NumbersParent.localPosition = new Vector3(0, 0, 0);
            float offset = 0;

            // Each unused sprite is hidden and adds DigitOffset to the parent's shift. Example: 42
            // shown on four sprites leaves two hidden and moves the parent by 24 with the default
            // offset of 12.
            for (int counter = 0; counter < Numbers.Length; counter++) {
                if (digits.Length > counter) {
                    Numbers[counter].gameObject.SetActive(true);
                    CheckValue(counter, digits[counter]);
                } else {
                    offset += DigitOffset;
                    Numbers[counter].gameObject.SetActive(false);
                }
            }
            
            NumbersParent.localPosition += new Vector3(offset, 0, 0);
        } else {
            Debug.LogError("cannot display");
        }
    }

    private void CheckValue(int spriteIndex, char value) {
        Numbers[spriteIndex].SetSprite(value.ToString());
    }
}
