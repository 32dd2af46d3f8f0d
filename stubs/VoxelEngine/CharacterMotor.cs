// Stand-in for Unity's standard CharacterMotor script (not available here): turns the input into a velocity and moves the VoxelCharacterController.
using UnityEngine;

public class CharacterMotor : MonoBehaviour
{
    public Vector3 inputMoveDirection = Vector3.zero;
    public bool inputJump;
    public bool holdingInputJump;

    public float movementSpeed = 10f;
    public float gravity = 20f;
    public float jumpSpeed = 7f;
    public float waterGravity = 2f;
    public float swimSpeed = 3f;

    private VoxelCharacterController controller;
    private Vector3 velocity;

    // The controller beside it, found on first use whatever order the components were added in.
    public VoxelCharacterController character
    {
        get
        {
            if (controller == null)
            {
                controller = GetComponent<VoxelCharacterController>();
            }
            return controller;
        }
    }

    // The jump inputs last one frame: the controller sets them again while they hold.
    protected void Update()
    {
        if (character == null)
        {
            return;
        }
        float dt = Time.deltaTime;
        Vector3 move = new Vector3(inputMoveDirection.x, 0f, inputMoveDirection.z);
        if (move.magnitude > 1f)
        {
            move = move.normalized;
        }
        bool inWater = IsInWater();
        velocity.x = move.x * movementSpeed * (inWater ? 0.5f : 1f);
        velocity.z = move.z * movementSpeed * (inWater ? 0.5f : 1f);
        if (inWater)
        {
            velocity.y = inputJump || holdingInputJump ? swimSpeed : Mathf.Max(velocity.y - waterGravity * dt, -swimSpeed);
        }
        else if (character.IsGrounded())
        {
            velocity.y = inputJump ? jumpSpeed : 0f;
        }
        else
        {
            velocity.y -= gravity * dt;
        }
        Vector3 wanted = velocity * dt;
        Vector3 before = transform.position;
        character.Move(wanted);
        // Landing or a ceiling stops the vertical speed.
        if (Mathf.Abs(transform.position.y - before.y - wanted.y) > 1e-4f)
        {
            velocity.y = 0f;
        }
        inputJump = false;
        holdingInputJump = false;
    }

    public void Stop()
    {
        inputMoveDirection = Vector3.zero;
        inputJump = false;
        holdingInputJump = false;
        velocity = Vector3.zero;
    }

    public bool IsGrounded()
    {
        return character != null && character.IsGrounded();
    }

    // Feet below the map's water level, or in a fluid cell.
    public bool IsInWater()
    {
        Map map = Map.instance;
        if (map == null)
        {
            return false;
        }
        Vector3 feet = transform.position;
        return feet.y < map.waterLevel || map.GetBlock(Vector3i.Floor(feet)).IsFluid();
    }
}
