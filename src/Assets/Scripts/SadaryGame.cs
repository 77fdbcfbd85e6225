/*
 * Models three rows of nodes, each chained forward to the next node in its row, and lets a string
 * command cross-link nodes at the same index in neighbouring rows. Talk pauses time, shows the
 * canvas and waits until ClickFinished sets isFinished, then hides the canvas and resumes time.
 * Link adds or removes one cross link from a "(line,index)/(line,index)" string. It then calls
 * CheckSadary, which walks every row from its first node and logs the path it takes. Start numbers
 * the nodes and builds the forward chains, so the rows must be filled before it runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class SadaryNode
{
    /// <summary>
    /// Row number, 1 to 3, and position within the row, both written by Start.
    /// </summary>
    public int line;
    public int index;
    /// <summary>
    /// Next node on the walk; null ends the walk.
    /// </summary>
    public SadaryNode linkedNode;
}

public class SadaryGame : FieldObject
{
    public GameObject CanvasObj;

    bool isFinished = false;

    public List<SadaryNode> Line1;
    public List<SadaryNode> Line2;
    public List<SadaryNode> Line3;

    protected override void Start()
    {
        base.Start();
        CanvasObj.SetActive(false);

        #region Init
        for (int i = 0; i < Line1.Count; i++)
        {
            Line1[i].line = 1;
            Line1[i].index = i;
            // Start leaves the last node's link unassigned, so with four nodes only indexes 0 to 2
            // are pointed forward.
            if (i < Line1.Count - 1)
            {
                Line1[i].linkedNode = Line1[i + 1];
            }
        }

        for (int i = 0; i < Line2.Count; i++)
        {
            Line2[i].line = 2;
            Line2[i].index = i;
            if (i < Line2.Count - 1)
            {
                Line2[i].linkedNode = Line2[i + 1];
            }
        }

        for (int i = 0; i < Line3.Count; i++)
        {
            Line3[i].line = 3;
            Line3[i].index = i;
            if (i < Line3.Count - 1)
            {
                Line3[i].linkedNode = Line3[i + 1];
            }
        }
        #endregion
    }

    public override void Talk(PlayerCharacter character)
    {
        StartCoroutine(PlaySadary());
    }

    IEnumerator PlaySadary()
    {
        // A timeScale of 0 pauses scaled time while the canvas is open. WaitUntil is still checked
        // every frame, so the coroutine resumes once ClickFinished runs.
        Time.timeScale = 0;
        yield return null;

        CanvasObj.SetActive(true);

        isFinished = false;
        yield return new WaitUntil(delegate () { return isFinished; });
        CanvasObj.SetActive(false);
        Time.timeScale = 1;
    }

    public void Link(String link)
    {
        // Line_index, Line_Index
        string[] ends = link.Split('/');
        // Expects exactly one '/'. Parentheses are stripped, so "(1,2)/(2,2)" yields first
        // {"1","2"} and last {"2","2"}.
        if(ends.Length == 2)
        {
            ends[0] = ends[0].Replace("(", "");
            ends[0] = ends[0].Replace(")", "");
            string[] first = ends[0].Split(',');
            
            ends[1] = ends[1].Replace("(", "");
            ends[1] = ends[1].Replace(")", "");
            string[] last = ends[1].Split(',');

            if (first.Length == 2 && last.Length == 2)
            {
                List<SadaryNode> lineBefore = null;
                List<SadaryNode> lineAfter = null;
                List<SadaryNode> curLine = null;
                List<SadaryNode> nextLine = null;

                // Only "1" or "2" are recognized as the first row and only "2" or "3" as the
                // second; anything else leaves a row null and nothing changes. lineBefore is the
                // row above the first node and lineAfter the row below the second.
                switch (first[0])
                {
                    case "1":
                        lineBefore = null;
                        curLine = Line1;
                        break;
                    case "2":
                        lineBefore = Line1;
                        curLine = Line2;
                        break;
                }
                switch (last[0])
                {
                    case "2":
                        lineAfter = Line3;
                        nextLine = Line2;
                        break;
                    case "3":
                        lineAfter = null;
                        nextLine = Line3;
                        break;
                }

                // int.Parse throws on a non-numeric index, and an index past a row's count throws
                // when the nodes are read.
                int first_index = int.Parse(first[1]);
                int second_index = int.Parse(last[1]);

                // Only nodes at the same index are paired, so "(1,0)/(2,1)" does nothing.
                if (curLine != null && nextLine != null && first_index == second_index)
                {
                    // If the two nodes already point at each other, the cross link is removed.
                    // Each node falls back to the next node in its own row, or to null at the
                    // row's end.
                    if(curLine[first_index].linkedNode == nextLine[second_index] &&
                        nextLine[second_index].linkedNode == curLine[first_index])
                    {
                        curLine[first_index].linkedNode = 
                            first_index + 1 < curLine.Count ? curLine[first_index + 1] : null;
                        nextLine[second_index].linkedNode = 
                            second_index + 1 < nextLine.Count ? nextLine[second_index + 1] : null;
                    }
                    else
                    {
                        // Otherwise the pair is linked both ways. A node in the row above or below
                        // that pointed into this pair at the same index is returned to its own
                        // row, which undoes the older cross link.
                        curLine[first_index].linkedNode = nextLine[second_index];
                        nextLine[second_index].linkedNode = curLine[first_index];

                        if (lineBefore != null && lineBefore[first_index].linkedNode == curLine[first_index])
                        {
                            lineBefore[first_index].linkedNode = 
                                first_index + 1 < lineBefore.Count ? lineBefore[first_index+1] : null;
                        }
                        if (lineAfter != null && lineAfter[second_index].linkedNode == nextLine[second_index])
                        {
                            lineAfter[second_index].linkedNode = 
                                second_index + 1 < lineAfter.Count ? lineAfter[second_index + 1] : null;
                        }
                    }
                    CheckSadary();
                }
            }
        }
    }

    public void ClickFinished()
    {
        isFinished = true;
    }

    public void CheckSadary()
    {
        CheckSadary(Line1);
        CheckSadary(Line2);
        CheckSadary(Line3);
    }
    /// <summary>
    /// Follows links from the row's first node and records each node as "line,index". When the next
    /// node was already visited, as with a two-way cross link, the walk moves to the following node
    /// in the current row instead. It stops at a node with no link or at a row's end. For example,
    /// with 1,1 and 2,1 crossed, row 1 logs 1,0 - 1,1 - 2,1 - 2,2 and continues along row 2.
    /// </summary>
    public void CheckSadary(List<SadaryNode> Line)
    {
        string path = "";
        // An empty row throws here.
        SadaryNode node = Line[0];

        List<SadaryNode> visited = new List<SadaryNode>();
        while (node.linkedNode != null)
        {
            path += node.line + "," + node.index + " - ";
            visited.Add(node);

            if (!visited.Contains(node.linkedNode))
            {
                node = node.linkedNode;
            }
            else
            {
                if (node.index + 1 < (node.line == 1 ? Line1 : node.line == 2 ? Line2 : Line3).Count)
                {
                    switch (node.line)
                    {
                        case 1:
                            node = Line1[node.index + 1];
                            break;
                        case 2:
                            node = Line2[node.index + 1];
                            break;
                        case 3:
                            node = Line3[node.index + 1];
                            break;
                    }
                }
                else
                    break;
            }
        }
        // The final node is appended without a trailing separator.
        path += node.line + "," + node.index;

        Debug.Log("Line 1 : " + path);
    }
}
