/*
 * Shows a long list, or a grid filled column by column, inside a scroll view by reusing a small
 * set of UI elements. The host passed to InitScroll creates, clears and hides each element.
 * InitScroll stores the sizes and the count, then calls FillScrollWithElements. When the view has
 * a nonzero size, that method measures the visible span, clears the host's elements, places enough
 * elements to reach just past the view, records the window of data indices and sizes the content
 * rect. OnValueChanged later uses MoveForward to find an element that has left one end, hides it
 * and shows the next or previous data index at the other end. The visible list, the two border
 * indices and m_PrevValue must stay in step across all of these methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TeldeTor;

namespace FENNOVO
{
    /// <summary>
    /// Uses the base class's horizontal, vertical, content, m_RectTransform, m_LastWidth,
    /// m_LastHeight and m_ShowLogs. When both axis flags are set, every branch tests horizontal
    /// first, so horizontal wins.
    /// </summary>
    public class IxvotraScroll : ComplexScroll
    {
        /// <summary>
        /// Grid puts index i in column i / rows and row i % rows, so rows fill top to bottom and
        /// columns extend sideways. Single places elements in one line along the scroll axis.
        /// </summary>
        public enum DataPlacement { Grid, Single}
        public DataPlacement m_DPType = DataPlacement.Single;

        /// <summary>
        /// Viewport edges in world units divided by the host scale. For vertical scrolling the min
        /// is the top edge, which has the larger y, and the max is the bottom edge.
        /// </summary>
        private float m_VisibleMin;
        private float m_VisibleMax;
        private float m_ScrollLength;
        private float m_ScrollHalfLength;
        private float m_ElementDimension;
        private float m_ElementHalfDimension;
        private IScrollHost m_Parent;
        /// <summary>
        /// Gap placed before the first element and between neighbours. m_VertDispl is the grid's
        /// vertical gap, which PositionElementsForGrid derives from it.
        /// </summary>
        private int m_Displacement;
        private int m_VertDispl;
        private int m_ElementCount;
        private int m_ElementWidth;
        private int m_ElementHeight;
        /// <summary>
        /// The halves use integer division, so an odd size of 75 gives 37.
        /// </summary>
        private int m_ElementHalfWidth;
        private int m_ElementHalfHeight;
        /// <summary>
        /// Data indices of the first and last entries in m_VisibleElements. m_ViewWindow is the
        /// inclusive count between them.
        /// </summary>
        private int m_LowerBorder;
        private int m_UpperBorder;
        private int m_ViewWindow;
        /// <summary>
        /// Set by InitScroll. Until it is set, FillScrollWithElements does nothing, so size changes
        /// are ignored.
        /// </summary>
        private bool m_ScrollInit;
        /// <summary>
        /// Content offset read on each scroll event, and the offset at which recycling last ran.
        /// m_PrevValue changes only after a move of more than 5 units, so several small moves add
        /// up until they cross that threshold.
        /// </summary>
        private float m_CurrValue;
        private float m_PrevValue;
        /// <summary>
        /// Kept in data order: slot k holds data index m_LowerBorder + k. Recycling relies on this,
        /// removing from one end and adding at the other.
        /// </summary>
        private List<PrefabObjectUI> m_VisibleElements = new List<PrefabObjectUI>();

        /// <summary>
        /// Scratch vector reused for anchored positions and content offsets.
        /// </summary>
        private Vector2 m_Position;

        /// <summary>
        /// Projects the rect centre onto the scroll axis and spans half the rect length on each
        /// side. Example: position.x 600, host scale 2, width 400 give centre 300, visible min 100
        /// and max 500.
        /// </summary>
        private void InitScrollBorders()
        {
            float scrollCenter = 0;

            if (m_ShowLogs)
            {
                Debug.LogError("InitScrollBorders " + m_RectTransform.position.x + "/" +
                    m_RectTransform.position.y + "/" + horizontal + "/" + vertical);
                Debug.LogError("scale " + m_Parent.GetScale());
            }
    
            if (horizontal)
            {
                scrollCenter = m_RectTransform.position.x / m_Parent.GetScale();
                m_ScrollLength = m_RectTransform.rect.width;
                m_ScrollHalfLength = m_ScrollLength / 2;
                m_ElementDimension = m_ElementWidth;
                m_VisibleMin = scrollCenter - m_ScrollHalfLength ;
                m_VisibleMax = scrollCenter + m_ScrollHalfLength;
            }
            else if (vertical)
            {
                scrollCenter = m_RectTransform.position.y / m_Parent.GetScale();
                m_ScrollLength = m_RectTransform.rect.height;
                m_ScrollHalfLength = m_ScrollLength / 2;
                m_ElementDimension = m_ElementHeight;                
                // World y grows upward, so the vertical min takes the plus side and means the top
                // edge.
                m_VisibleMin = scrollCenter + m_ScrollHalfLength ;
                m_VisibleMax = scrollCenter - m_ScrollHalfLength;
            }

            m_ElementHalfDimension = m_ElementDimension / 2;

            if (m_ShowLogs)
            {
                Debug.Log("m_ScrollHalfLength " + m_ScrollHalfLength);
                Debug.Log("scrollCenter " + scrollCenter);
                Debug.Log("m_LowerVisMin " + m_VisibleMin);
                Debug.Log("m_UpperVisMin " + m_VisibleMax);
                Debug.Log("m_RectTransform.rect.width " + m_RectTransform.rect.width);
                Debug.Log("m_RectTransform.rect.height " + m_RectTransform.rect.height);
                Debug.Log("m_ScrollLength " + m_ScrollLength );
                Debug.Log("m_ElementDimension " + m_ElementDimension);
            }
        }

        /// <summary>
        /// Sets m_ScrollInit, so it must run before size changes or rebuilds do anything. The
        /// displacement is the gap in the same units as the element sizes. The first fill happens
        /// here.
        /// </summary>
        public void InitScroll(IScrollHost parent, int elemWidth, int elemHeight, int elementCount, int border= 0, int displacement = 0)
        {
            if (m_ShowLogs)
            {
                Debug.LogError("InitScroll " + parent);
            }

            m_Parent = parent;
            m_ScrollInit = true;
           
            m_ElementWidth = elemWidth;
            m_ElementHalfWidth = m_ElementWidth / 2;
            m_ElementHeight = elemHeight;
            m_ElementHalfHeight = m_ElementHeight / 2;
            m_ElementCount = elementCount;
            m_Displacement = displacement;

            if (m_ShowLogs)
            {
                Debug.LogError("InitScroll " + parent + "/" + elemWidth + "/" + elemHeight + "/" + elementCount + "/" + this);
            }

            FillScrollWithElements();
        }

        public void ClearScroll()
        {
            // Before InitScroll there is no host, so this does nothing.
            if (m_Parent == null) return;

            ClearAllElements();
        }

        void FillScrollWithElements()
        {
            // A zero width or height, as before layout, skips the rebuild. A later
            // ScrollSizeChange tries again.
            if (isNotEnoughSpace() || !m_ScrollInit) return;

            // Borders come first because the placement bound uses m_ScrollLength and
            // m_ElementDimension. Clearing next empties the list, so slot indices taken from Count
            // start at 0.
            InitScrollBorders();
            ClearAllElements();
            InitScrollWithElements();
        }

        void ClearAllElements()
        {
            if (m_ShowLogs)
            {
                Debug.LogError("ClearAllElements");
            }

            m_Parent.ClearScrollElements(this);
            m_VisibleElements.Clear();

            // Resetting the window to zero keeps it matched to the now-empty visible list.
            m_LowerBorder = 0;
            m_UpperBorder = 0;
            m_ViewWindow = 0;
        }

        void InitScrollWithElements()
        {
            if (m_ShowLogs)
            {
                Debug.Log("InitScrollWithElements " + m_ElementCount);
            }

            // Example: view length 400 and element size 100 give a bound of 450.
            float bound = m_ScrollLength + m_ElementDimension / 2;//Если уходим за эту границу, то прекращаем создавать новые объекты

            if (m_DPType == DataPlacement.Grid)
            {
                PositionElementsForGrid(bound);
            }
            else
            {
                PositionElementsForSingle(bound);
            }

            // Example: 5 placed elements and 20 items give borders 0 and 4, a window of 5.
            SetBorders(0, Mathf.Min(m_VisibleElements.Count - 1, m_ElementCount));
            SetScrollContentDimensions();
        }

        /// <summary>
        /// Truncates toward zero: a height of 250 with 100-high elements gives 2 rows.
        /// </summary>
        int GetRowCount()
        {
            if (m_ShowLogs)
            {
                Debug.LogError("GetRowCount h/eh= " + m_RectTransform.rect.height + "/ " + m_ElementHeight);
            }
            return (int)(m_RectTransform.rect.height / m_ElementHeight);
        }
        
        /// <summary>
        /// Rounds up: 5 elements in 2 rows need 3 columns. Zero rows give zero columns, so no
        /// division by zero happens.
        /// </summary>
        int GetColumnCount()
        {
            int rows = GetRowCount();
            int cols = 0;

            if (rows > 0)
            {
                cols = m_ElementCount / rows;
                if (m_ElementCount % rows > 0)
                {
                    cols += 1;
                }
            }

            if (m_ShowLogs)
            {
                Debug.LogError("ROWS " + rows + " / COLUMNS " + cols);
            }
            return cols;
        }

        void PositionElementsForGrid(float bound)
        {
            if (m_ShowLogs)
            {
                Debug.LogError("PositionElementsForGrid bound= " + bound);
            }

            int rows = GetRowCount();
            if (rows == 0)
            {
                if (m_ShowLogs)
                {
                    Debug.LogError("ROWS = 0. Not enought space for scrol!!!!");
                }
                return;
            }

            int columns = GetColumnCount();
            // The gap is capped by the leftover height and shared among rows + 1 gaps. Example:
            // height 250, element height 100 and 2 rows leave 50. A gap of 10 gives 30 ≤ 50, so
            // m_VertDispl is 10. A gap of 30 gives 90 > 50, so m_VertDispl is 50 / 3 = 16.
            float rest = m_RectTransform.rect.height % (m_ElementHeight);
            float rDisp = m_Displacement * (1 + rows);
            
            if (rDisp > rest)
            {
                m_VertDispl = (int)(rest / (rows +1));
            }
            else
            {
                m_VertDispl = (int)(rDisp / (rows + 1));
            }
            
            if (m_ShowLogs)
            {
                Debug.LogError("rows " + rows);
                Debug.LogError("columns " + columns);
            }

            int currRow = 0;
            int currColumn = 0;
            int i = 0;
            float itemPosition = 0;
            PrefabObjectUI newObject = null;

            float lastItemPosition = 0;

            // The do-while requests element 0 before the count is checked.
            do
            {
                currColumn = i / rows;
                currRow = i % rows;

                // This value is only logged.
                lastItemPosition = m_Displacement + m_ElementHalfWidth + currColumn * (m_ElementWidth + m_Displacement);

                newObject = ShowElement(i, m_VisibleElements.Count);
                m_VisibleElements.Add(newObject);

                if (m_ShowLogs)
                {
                    Debug.LogWarning("itemPosition=" + lastItemPosition + " / currColumn=" + currColumn + " / currRow=" + currRow);
                }
                PutElementInGrid(newObject, currColumn, currRow);

                i++;
                // The test uses the previous column's centre. With bound 450, 2 rows, width 100
                // and gap 10, columns 0–4 fill. The loop then ends after the first element of
                // column 5, whose predecessor centre of 500 passes the bound.
                if (currColumn > 0)
                {
                    itemPosition = m_Displacement + m_ElementHalfWidth + (currColumn - 1) * (m_ElementWidth + m_Displacement);                    
                }
            }
            while (i < m_ElementCount && itemPosition <= bound);
        }

        void PutElementInGrid(PrefabObjectUI obj, int currColumn, int currRow)
        {
            if (obj == null) return;        
            // Centres along x: gap 10 and width 100 put column 2 at 10 + 50 + 220 = 280. Rows go
            // downward with negative y: m_VertDispl 10 and height 100 put row 1 at -170.
            m_Position.x = m_Displacement + m_ElementHalfWidth + currColumn * (m_ElementWidth + m_Displacement);
            m_Position.y = -(m_VertDispl + m_ElementHalfHeight + currRow * (m_ElementHeight + m_VertDispl));
            obj.m_RectTransform.anchoredPosition = m_Position;
        }

        void PositionElementsForSingle(float bound)
        {
            PrefabObjectUI newObject = null;
            int i = 0;
            float itemPosition = 0;
            // The bound is tested against the last placed centre, so the first element past the
            // bound is still created. This spare element covers the view while scrolling.
            while (i < m_ElementCount && itemPosition <= bound)
            {
                newObject = ShowElement(i, m_VisibleElements.Count);
                m_VisibleElements.Add(newObject);

                // Example: gap 10 and size 100 give centre 60 for i = 0 and 390 for i = 3.
                itemPosition = m_Displacement + i * m_Displacement + m_ElementHalfDimension + i * m_ElementDimension;
                PutElementInSingle(newObject, itemPosition);

                i++;
            }

            if (m_ShowLogs)
            {
                Debug.LogError("InitScrollWithElements " +  m_VisibleElements.Count);
            }
        }

        void PutElementInSingle(PrefabObjectUI obj, float itemPosition)
        {
            if (obj == null) return;
            m_Position.x = horizontal ? itemPosition : 0;
            // Vertical lists grow downward, hence the negative y.
            m_Position.y = horizontal ? 0 : -itemPosition;
            obj.m_RectTransform.anchoredPosition = m_Position;
        }

        void SetBorders(int min, int max)
        {
            // Negative inputs are clamped. An empty list passes max -1, which gives borders 0 and
            // 0 with a window of 1.
            m_LowerBorder = Mathf.Max(0, min);
            m_UpperBorder = Mathf.Max(0, max);
            m_ViewWindow = m_UpperBorder - m_LowerBorder + 1;
            if (m_ShowLogs)
            {
                Debug.LogError("SetBorders min=" + m_LowerBorder + "/ max=" + m_UpperBorder + "/" + m_ViewWindow);
            }
        }

        /// <summary>
        /// Grows the content rect by the overflow past the view: rightward through offsetMax for
        /// horizontal, downward through a negative offsetMin.y for vertical. Example: length 2210
        /// and view 400 give an overflow of 1810.
        /// </summary>
        void SetScrollContentDimensions()
        {
            float length = CalcContentLength();

            if (horizontal)
            {
                float offset = length - m_ScrollLength;
                if (m_ShowLogs)
                {
                    Debug.Log("length " + m_ScrollLength + "/" + length + "/" + content.offsetMin.x);
                }

                m_Position.x = offset;
                m_Position.y = 0;

                content.offsetMin = PrefabManager.Vector2Zero;
                content.offsetMax = m_Position;

                if (m_ShowLogs)
                {
                    Debug.LogError("content.offsetMin " + content.offsetMin);
                    Debug.Log("m_Position " + m_Position);
                    Debug.LogError("content.offsetMax " + content.offsetMax);
                }
            }
            else if (vertical)
            {
                float offset = m_ScrollLength - length;

                m_Position.x = 0;
                m_Position.y = offset;
                                
                content.offsetMin = m_Position;
                content.offsetMax = PrefabManager.Vector2Zero;
            }
        }     

        /// <summary>
        /// Grid length always uses columns and element width, whatever the axis. Single example: 20
        /// items, size 100, gap 10 give 20 + 2000 + 190 = 2210. Zero items give one gap's length.
        /// </summary>
        float CalcContentLength()
        {
            float length = 0;

            if (m_DPType == DataPlacement.Grid)
            {
                int columns = GetColumnCount();
                if (columns > 0)
                {
                    length = m_Displacement * 2 + columns * m_ElementWidth + (columns - 1) * m_Displacement;
                }
            }
            else
            {
                length = m_Displacement * 2 + (m_ElementCount) * m_ElementDimension + (m_ElementCount -1) * m_Displacement;
            }

            if (m_ShowLogs)
            {
                Debug.LogError("CalcContentLength " + length);
            }
            return length;
        }

        bool isNotEnoughSpace()
        {
            // Tests the base class's last measured size with Mathf.Approximately, so near-zero
            // sizes count as empty.
            bool result = (Mathf.Approximately(m_LastWidth, 0) || Mathf.Approximately(m_LastHeight, 0));
            if (m_ShowLogs)
            {
                Debug.LogError("notEnoughtSpace  " + result);
            }
            return result;
        }

        /// <summary>
        /// The host receives the data index to show and the slot in the visible list it will fill.
        /// </summary>
        PrefabObjectUI ShowElement(int dataIndex, int visIndex)
        {
            if (m_ShowLogs)
            {
                Debug.Log("Show Element " + dataIndex + "/" + visIndex);
            }
            return m_Parent.ShowScrollElement(dataIndex, visIndex, this);
        }

        void HideElement(int index)
        {
            if (m_ShowLogs)
            {
                Debug.Log("HideElement " + index);
            }
            m_Parent.HideScrollElement(index, this);
        }

        /// <summary>
        /// Reads content.offsetMax instead of the value argument, so the offsets set by
        /// SetScrollContentDimensions and the scroll movement are measured together.
        /// </summary>
        protected override void OnValueChanged(Vector2 value)
        {
            // Needs at least one visible element because MoveForward reads the first and last
            // entries.
            if (m_ElementCount >= m_VisibleElements.Count && m_VisibleElements.Count > 0)
            {
                m_CurrValue = horizontal ? content.offsetMax.x : content.offsetMax.y;

                // For vertical scrolling, forward means offsetMax.y rising by more than 5, with
                // the content moving up.
                bool isNext = horizontal ? m_CurrValue < m_PrevValue-5 : m_CurrValue > m_PrevValue+5;//м сейчас если горизонтально и мы сдвинулись больше чем на 5- то NEXT
                if (isNext)
                {
                    float itemPosition = 0;
                    if (m_ShowLogs)
                    {
                        Debug.LogError(">>check> " + m_ElementCount + "/" + m_VisibleElements.Count);
                    }
                    // Loops so that a fast jump recycles as many elements as have left the view,
                    // one per pass.
                    while (MoveForward(true))//Пока можно сдивгаться вперед
                    {
                        if (m_ShowLogs)
                        {
                            Debug.Log("Jump forward ");
                        }

                        // The host is told to hide slot 0, which is the slot just removed from the
                        // list front.
                        int idx = 0;
                        PrefabObjectUI item = m_VisibleElements[0];
                        m_VisibleElements.RemoveAt(0);                        
                        HideElement(idx);

                        m_LowerBorder++;
                        m_UpperBorder++;//Прибавили единицу к размерам
                        
                        // The new upper index goes at the list end, which keeps the list in data
                        // order.
                        item = ShowElement(m_UpperBorder, m_VisibleElements.Count);
                        m_VisibleElements.Add(item);

                        int index = m_UpperBorder;

                        if (m_DPType == DataPlacement.Grid)
                        {
                            int rows = GetRowCount();
                            if (rows > 0)
                            {
                                // Example: with 2 rows, index 7 goes to column 3, row 1.
                                int col = index / rows;//смотрим где освободилось место
                                int row = index % rows;
                                PutElementInGrid(item, col, row);
                            }
                        }
                        else
                        {
                            itemPosition = m_Displacement + index * m_Displacement + m_ElementHalfDimension + index * m_ElementDimension;
                            PutElementInSingle(item, itemPosition);
                        }

                        if (m_ShowLogs)
                        {
                            Debug.LogError("[" + m_LowerBorder + " / " + m_UpperBorder + "]");
                        }
                    }

                    // Updated only after crossing the threshold, so the next comparison starts
                    // from here.
                    m_PrevValue = m_CurrValue;
                }
                else
                {
                    isNext = horizontal ? m_CurrValue > m_PrevValue+5 : m_CurrValue < m_PrevValue-5;//прокручиваем назад
                    if (isNext)
                    {
                        float itemPosition = 0;
                        while (MoveForward(false))
                        {
                            if (m_ShowLogs)
                            {
                                Debug.Log("Jump back ");
                            }

                            // idx is the last slot before removal, so the host hides the slot just
                            // dropped.
                            int idx = m_VisibleElements.Count - 1;
                            m_VisibleElements.RemoveAt(idx);
                            HideElement(idx);

                            m_LowerBorder--;
                            m_UpperBorder--;                                                      

                            // The new lower index is inserted at slot 0, keeping data order.
                            PrefabObjectUI item = ShowElement(m_LowerBorder, 0);
                            m_VisibleElements.Insert(0, item);

                            int index = m_LowerBorder;

                            if (m_DPType == DataPlacement.Grid)
                            {
                                int rows = GetRowCount();
                                if (rows > 0)
                                {
                                    int col = index / rows;//смотрим где освободилось место
                                    int row = index % rows;
                                    PutElementInGrid(item, col, row);
                                }
                            }
                            else
                            {
                                itemPosition = m_Displacement + index * m_Displacement + m_ElementHalfDimension + index * m_ElementDimension;
                                PutElementInSingle(item, itemPosition);
                            }

                            if (m_ShowLogs)
                            {
                                Debug.LogError("[" + m_LowerBorder + " / " + m_UpperBorder + "]");
                            }
                        }

                        m_PrevValue = m_CurrValue;
                    }
                }
            }
        }
        

        /// <summary>
        /// Forward checks the first element and backward checks the last. The check passes when
        /// that element lies a full half element beyond the view edge and a further data index
        /// exists. Example: visible min 100 and half width 50 give boundary 50, so a first element
        /// at x 40 is recycled.
        /// </summary>
        bool MoveForward(bool forward)//false -назад, true -next
        {
            if (m_ShowLogs)
            {
                Debug.Log("forward " + forward + " / " + m_VisibleElements.Count + " / " + this);
            }

            float elPos = 0;
            float boundary = 0;
            bool isAvailable = false;
            if (forward)
            {
                if (horizontal)
                {
                    elPos = m_VisibleElements[0].m_RectTransform.position.x;
                    boundary = m_VisibleMin - m_ElementHalfWidth;
                }
                else if (vertical)
                {
                    elPos = m_VisibleElements[0].m_RectTransform.position.y;
                    boundary = m_VisibleMin + m_ElementHalfHeight;
                }

                if (m_ShowLogs)
                {
                    Debug.Log("cc m_UpperBorder " + m_UpperBorder + " / (m_ElementCount-1) " + (m_ElementCount-1));
                }
                // The forward move stops once the last data index is shown.
                isAvailable = m_UpperBorder < m_ElementCount - 1;
            }
            else
            {
                if (horizontal)
                {
                    elPos = m_VisibleElements[m_VisibleElements.Count - 1].m_RectTransform.position.x;
                    boundary = m_VisibleMax + m_ElementHalfWidth;
                }
                else if (vertical)
                {
                    elPos = m_VisibleElements[m_VisibleElements.Count - 1].m_RectTransform.position.y;
                    boundary = m_VisibleMax - m_ElementHalfHeight;
                }

                if (m_ShowLogs)
                {
                    Debug.Log("cc m_LowerBorder " + m_LowerBorder);
                }
                isAvailable = m_LowerBorder > 0;
            }

            // Divides by the host scale to match the units of the borders set in
            // InitScrollBorders.
            elPos /= m_Parent.GetScale();

            bool condition = false;
            if (horizontal)
            {
                condition = forward ? elPos < boundary : elPos > boundary;
            }
            else if (vertical)
            {
                // The vertical tests are reversed because the top edge has the larger y.
                condition = forward ? elPos > boundary : elPos < boundary;
            }

            if (m_ShowLogs)
            {
                Debug.Log("border cond " + condition + " / " + isAvailable);
            }
            return condition && isAvailable;
        }

        /// <summary>
        /// Changes only the count. Nothing is rebuilt, but later MoveForward limits and content
        /// length use the new value.
        /// </summary>
        public void ChangeElementsCount(int elementsCount)
        {
            m_ElementCount = elementsCount;
        }

        public override void RecalculateAllElements(int elementsCount)
        {
            m_ElementCount = elementsCount;
            base.RecalculateAllElements(elementsCount);
        }

        /// <summary>
        /// Any size change rebuilds the whole view starting from data index 0.
        /// </summary>
        protected override void ScrollSizeChange()
        {
            if (m_ShowLogs)
            {
                Debug.LogError("ScrollSizeChange");            
            }
            
            FillScrollWithElements();
        }
    }
}
