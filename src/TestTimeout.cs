/*
 * Starts six separate promises whose timeouts of 1, 2, 3, 4, 7 and 7 each log their delay; nothing
 * here ever succeeds or fails them.
 */
using UnityEngine;
using elvevo.pPromize;

public class TestTimeout : MonoBehaviour
{
    void Start()
    {
        Test(1);
        Test(2);
        Test(3);
        Test(4);


        Test(7);
        Test(7);
    }

    void Test(double delay)
    {
        PPromize promize = new PPromize();
        // The timeout is registered and started before the success and fail handlers are attached.
        promize.OnTimeout(delay, result =>
        {
            Debug.Log("is timeouted "+delay);
        })
        .StartTimeout()
        .OnSuccess(result =>
        {
            Debug.Log("success");
        })
        .OnFail(result =>
        {
            Debug.Log("fail");
        });
    }


    void Update()
    {
      
    }
}
