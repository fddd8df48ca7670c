using UnityEngine;
using UnityEngine.UI;


public class gridLayoutConstrainCount : MonoBehaviour
{
    int optimalRowCount;
    private GridLayoutGroup glg;
    public int topReduce;

	void Start ()
	{
		glg = this.gameObject.GetComponent<GridLayoutGroup>();
		glg.constraint = GridLayoutGroup.Constraint.FixedRowCount;
		glg.constraintCount = FindRowCount();
	}

	private int FindRowCount()
	{
		// The cell height is truncated to an int. A zero cell height plus zero spacing would
		// divide by zero.
		int cellHeight = (int) glg.cellSize.y;
        // Read once in Start, so later changes to the screen size do not change the row count.
        int screenHeight = Screen.height;

        // Integer division that rounds down. For example, (1080 - 20) / (100 + 10) = 9 rows.
        optimalRowCount = (screenHeight - this.topReduce) / (cellHeight + (int) glg.spacing.y);

		return optimalRowCount;
	}

}
