/*
 * Represents a numbered branch that texts can be tied to, and keeps one shared instance per number
 * in a list owned by the text set.
 */
using System.Collections.Generic;

namespace FenteVo.ExternalUserTexts
{
    /// <summary>
    /// Text branch specifies text can be in a modification of configuration
    /// </summary>
    public class UserTextBranch
    {
        #region Constants
        /// <summary>
        /// Marks texts that apply to any branch: an item without br loads with this value, and
        /// GetText falls back to it.
        /// </summary>
        public const int UndefinedBranchNumber = -1;
        #endregion

        #region Private Fields
        private UserTextBranches parent;
        #endregion

        #region Constructors
        public UserTextBranch(UserTextBranches parent, int branchNumber)
        {
            this.parent = parent;
            BranchNumber = branchNumber;
        }
        #endregion

        #region Properties
        public int BranchNumber { get; private set; }
        #endregion
    }

    public class UserTextBranches : List<UserTextBranch>
    {
        /// <summary>
        /// Returns the existing branch with this number or appends a new one, so callers get the
        /// same instance each time.
        /// </summary>
        public UserTextBranch Add(int branch)
        {
            // First check if user text branch does not exist
            foreach (UserTextBranch b in this)
            {
                if (b.BranchNumber == branch)
                {
                    return b;
                }
            }

            var userTextBranch = new UserTextBranch(this, branch);

            Add(userTextBranch);

            return userTextBranch;
        }
    }
}
