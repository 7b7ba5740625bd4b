using UnityEngine;

/// <summary>
/// Moves in the XZ plane at moveSpeed times stick deflection per second and faces along the motion.
/// A zero vector is skipped, so the last facing is kept after release.
/// </summary>
public class Player3DExample : MonoBehaviour
{
    public Joystick joystick;//The joystick that is attached to the player
    public float moveSpeed = 8f;//The movement speed

    //Update is called once per frame
    void Update()
    {
        //The translation caused by the joystick
        Vector3 moveVector = Vector3.right * joystick.Horizontal + Vector3.forward * joystick.Vertical;

        //Rotate and move the player if the player is moving
        if (moveVector != Vector3.zero)
        {
            //Set the direction that the player is facing to the velocity
            transform.rotation = Quaternion.LookRotation(moveVector);
            //The translation caused by taking the direction and adding a speed
            transform.Translate(moveVector * moveSpeed * Time.deltaTime, Space.World);
        }
    }
}
