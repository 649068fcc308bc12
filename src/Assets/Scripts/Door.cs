/*
 * Gives each door button a background colour that changes at random about once a second. Clicking
 * a door plays its open animation and locks every door's button through a shared static flag. Two
 * seconds later it publishes the door's number and raises the door-chosen action.
 */
using UnityEngine;
using UnityEngine.UI;

public class Door : MonoBehaviour
{
    public Animator animator;
    private float timer;
    private float lifeSpan = 1f;
    /// <summary>
    /// Static, so it is shared by all doors: while it is set, each door's Update turns off its own
    /// button.
    /// </summary>
    private static bool isAnyDoorPressed;
    [SerializeField]
    private int doorNumber;
    [SerializeField]
    private Image backgroundDoor;
    [SerializeField]
    private Button doorButton;

    // Start is called before the first frame update
    private void Start()
    {
        animator = GetComponent<Animator>();
        doorButton = GetComponent<Button>();
    }

    // Update is called once per frame
    private void Update()
    {
        // The timer starts at 0, so the first colour change comes on the second frame; after that,
        // lifeSpan 1 gives a new colour roughly every second.
        if (timer < 0)
        {
            float red = Random.value;
            float green = Random.value;
            float blue = Random.value;

            Color random = new Color(red, green, blue);

            backgroundDoor.color = random;

            timer = lifeSpan;
        }

        timer -= Time.deltaTime;

        if (isAnyDoorPressed)
        {
            doorButton.interactable = false;
        }
    }

    public void DoorChose()
    {
        animator.SetBool("Clicked", true);
        isAnyDoorPressed = true;
        // Invoke finds these methods by their string names, so renaming either method breaks the
        // calls without any error.
        Invoke("DoorOpened", 1f);
        Invoke("ActionCalled", 2f);
    }

    private void DoorOpened()
    {
        animator.SetBool("Clicked", false);
        isAnyDoorPressed = false;
    }

    private void ActionCalled()
    {
        // The number is stored before the action is raised, so it is already set when the action's
        // handlers run.
        PowerUp.doorNo = DoorNumberReturn();
        Actions.OnDoorChoose();
    }

    private int DoorNumberReturn()
    {
        return doorNumber;
    }
}
