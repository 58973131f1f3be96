/*
 * Every frame, reorders this object's children by comparing the world z positions of each pair of
 * children. In UI layouts, later siblings draw on top.
 */
using UnityEngine;

public class UI_SortChildren : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        SortChildren();
	}


    //Z軸小的在前面
    public void SortChildren()
    {
        int _childCount = transform.childCount;
        for (int i = 0; i < _childCount; i++)
        {
            for (int j = 0; j < _childCount; j++)
            {
                if (i == j)
                    continue;

                Transform _i = transform.GetChild(i);
                Transform _j = transform.GetChild(j);
                // Pairs are compared in both orders and children are re-fetched after each swap.
                // With two children at z 5 and z 3, both passes swap them, so the z 5 child ends
                // first and the z 3 child ends last.
                if (_i.position.z > _j.position.z)
                {
                    //必須先取得這兩個值，不然會出問題!
                    int _jIndex = _j.GetSiblingIndex();
                    _j.SetSiblingIndex(_i.GetSiblingIndex());
                    _i.SetSiblingIndex(_jIndex);
                }
            }
        }
    }
}
