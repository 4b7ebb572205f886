/*
 * Lays out answer controls in two rows or columns beside a question, putting the first four
 * controls in m_Panel1 and the rest in m_Panel2. Add, Remove, Clear and the orientation setter
 * each change state and then call Update. Update rebuilds how the two sub-panels are arranged only
 * when the orientation has changed, and refills them only when the control count has changed.
 * m_Controls holds the order; the sub-panels are rebuilt from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MultipleChoice {
    public class AnswerPanel : ContentControl {
        #region member_variables

        private const int CONTROLS_PER_PANEL = 4;
        private AnswerPanelOrientation m_AnswerOrientation;
        private AnswerPanelOrientation m_OldAnswerOrientation;

        private StackPanel m_Content;
        private StackPanel m_Panel1;
        private StackPanel m_Panel2;
        private System.Collections.Generic.List<System.Windows.Controls.Control> m_Controls;

        private int m_OldControlsCount;

        #endregion

        #region properties
        /// <summary>
        /// Get or set the orientation of the answer panel.
        /// </summary>
        public AnswerPanelOrientation AnswerOrientation {
            get { return m_AnswerOrientation; }
            set { m_AnswerOrientation = value; Update(); }
        }

        #endregion

        public AnswerPanel() {
            m_AnswerOrientation = AnswerPanelOrientation.Bottom;
            // Starting the remembered orientation different from the current one forces the first
            // Update to build the Bottom layout; if they matched, m_Content would stay empty.
            m_OldAnswerOrientation = AnswerPanelOrientation.Top;

            m_Content = new StackPanel();
            Content = m_Content;
            m_Panel1 = new StackPanel();
            m_Panel2 = new StackPanel();

            m_Controls = new System.Collections.Generic.List<System.Windows.Controls.Control>();

            m_OldControlsCount = 0;

            Update();
        }


        private void Update() {
            if (m_AnswerOrientation != m_OldAnswerOrientation) {
                // We have something to update, and only in this situation.
                // Clear all children that we have.
                m_Content.Children.Clear();

                switch (m_AnswerOrientation) {
                    case AnswerPanelOrientation.Bottom:
                        m_Content.Orientation = Orientation.Vertical;
                        m_Panel1.Orientation = Orientation.Horizontal;
                        m_Panel2.Orientation = Orientation.Horizontal;
                        m_Content.Children.Add(m_Panel1);
                        m_Content.Children.Add(m_Panel2);
                        break;
                    case AnswerPanelOrientation.Left:
                        m_Content.Orientation = Orientation.Horizontal;
                        m_Panel1.Orientation = Orientation.Vertical;
                        m_Panel2.Orientation = Orientation.Vertical;
                        // m_Panel2 comes first here and in Top, so with QuestionControl's
                        // placement m_Panel1, which holds the first four answers, is always the
                        // sub-panel next to the question.
                        m_Content.Children.Add(m_Panel2);
                        m_Content.Children.Add(m_Panel1);
                        break;
                    case AnswerPanelOrientation.Right:
                        m_Content.Orientation = Orientation.Horizontal;
                        m_Panel1.Orientation = Orientation.Vertical;
                        m_Panel2.Orientation = Orientation.Vertical;
                        m_Content.Children.Add(m_Panel1);
                        m_Content.Children.Add(m_Panel2);
                        break;
                    case AnswerPanelOrientation.Top:
                        m_Content.Orientation = Orientation.Vertical;
                        m_Panel1.Orientation = Orientation.Horizontal;
                        m_Panel2.Orientation = Orientation.Horizontal;
                        m_Content.Children.Add(m_Panel2);
                        m_Content.Children.Add(m_Panel1);
                        break;
                    default:
                        break;
                }
                m_OldAnswerOrientation = m_AnswerOrientation;
            }

            // Added to update the answerpanel for the new docing rules.
            if (m_Controls.Count != m_OldControlsCount) {
                // Initial conditions.
                m_Panel1.Children.Clear();
                m_Panel2.Children.Clear();

                // The children are cleared first because a WPF element can have only one parent.
                // With six controls, indexes 0–3 fill m_Panel1 and 4–5 fill m_Panel2.
                for (int i = 0; i < m_Controls.Count && i < CONTROLS_PER_PANEL; ++i) {
                    m_Panel1.Children.Add(m_Controls[i]);
                }

                // Removing an early control shifts the later ones forward; for example, dropping
                // one of five controls moves the fifth into m_Panel1.
                for (int i = CONTROLS_PER_PANEL; i < m_Controls.Count; ++i) {
                    m_Panel2.Children.Add(m_Controls[i]);
                }

                // Each Add, Remove or Clear that reaches Update changes the count, except Clear on
                // an already empty panel; an orientation change alone leaves the rows as they are.
                m_OldControlsCount = m_Controls.Count;
            }

        }

        /// <summary>
        /// See if the answer panel contains a control with the given ID.
        /// </summary>
        /// <param name="id">The ID to look for.</param>
        /// <returns>True if the ID was found, false otherwise.</returns>
        public bool Contains(int id) {
            bool flag = false;
            // Every control is checked without stopping early. Entries that are not an
            // AnswerControl are skipped, so only answer IDs can match.
            foreach (System.Windows.Controls.Control control in m_Controls) {
                if (control is AnswerControl && (control as AnswerControl).ID == id)
                    flag = true;
            }

            return flag;
        }

        public void Add(System.Windows.Controls.Control control) {
            // A control already in the list is ignored, so Update runs only on a real change.
            if (m_Controls.Contains(control))
                return;
            m_Controls.Add(control);
            Update();
        }

        public void Remove(System.Windows.Controls.Control control) {
            // Removing a control that is not in the list does nothing.
            if (!m_Controls.Contains(control))
                return;
            m_Controls.Remove(control);
            Update();
        }

        /// <summary>
        /// Clear the controls in the answer panel.
        /// </summary>
        public void Clear() {
            m_Controls.Clear();
            Update();
        }
    }
}
