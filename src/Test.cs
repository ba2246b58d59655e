/*
 * Exercises big-number parsing, short formatting and arithmetic with doubles: Start round-trips a
 * short string, context-menu items log a product and a quotient, and each frame logs the inspector
 * value.
 */
using Numerics;
using UnityEngine;

public class Test : MonoBehaviour
{
    public UnityBigInteger bigInt;
    public int lol;
    
    
    private void Start()
    {
        BigInteger number = new BigInteger("1.00K");
        var shortForm = number.Short();
        Debug.LogError(shortForm + " " + new BigInteger(shortForm));
    }

    [ContextMenu("TestMult")]
    public void TestMult()
    {
        Debug.Log((new UnityBigInteger((BigInteger)560) * 520.05).ToString);
    }
    [ContextMenu("TestDivide")]
    public void TestDivide()
    {
        Debug.Log((new UnityBigInteger((BigInteger)15500) / 2.22).ToString);
    }

    private void Update()
    {
        // Logs as an error on every frame while the component is active.
        Debug.LogError(bigInt.Value.Short());
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Debug.Log("Increase");
            // Each Space press multiplies the inspector value by ten.
            bigInt.Value *= (BigInteger)10;
        }
    }
}
