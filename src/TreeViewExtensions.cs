/*
 * Hides the check box of a single tree node by sending TVM_SETITEM to the native tree control with
 * the state-image bits cleared. The extension method fills a struct laid out like the Win32 tree
 * item, and SendMessage applies it to the node's handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WelneLix
{
    public static class TreeViewExtensions
    {
        #region Enums
        // TV structure mask codes
        private const int TVIF_STATE = 0x8;

        // TV structure states
        private const int TVIS_STATEIMAGEMASK = 0xF000;

        // Tree Message TV_FIRST (4352)
        private const int TV_FIRST = 0x1100;

        // Tree Message TV_FIRST (4352) + TVM_SETITEM (63) 
        private const int TVM_SETITEM = TV_FIRST + 63;

        #endregion

        #region External References
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref NativeTreeItem lParam);

        #endregion

        /// <summary>
        /// Hides the associated tree node's check box
        /// </summary>
        public static void HideCheckBox(this TreeNode node)
        {
            var tvi = new NativeTreeItem();
            // The node must belong to a TreeView; otherwise node.TreeView is null and the call
            // below throws.
            tvi.Item = node.Handle;
            // Only the state field is applied. StateMask 0xF000 limits the change to bits 12 to
            // 15, the state-image index, and State 0 selects image 0, which shows no check box.
            tvi.Mask = TVIF_STATE;
            tvi.StateMask = TVIS_STATEIMAGEMASK;
            tvi.State = 0;
            SendMessage(node.TreeView.Handle, TVM_SETITEM, IntPtr.Zero, ref tvi);
        }

        /// <summary>
        /// Field order and packing mirror the Win32 tree item layout; reordering the fields would
        /// corrupt the marshalled message.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 8)]
        private struct NativeTreeItem
        {
            public int Mask;
            public IntPtr Item;
            public int State;
            public int StateMask;
            [MarshalAs(UnmanagedType.LPTStr)] public string Text;
            public int TextMax;
            public int ImageIndex;
            public int SelectedImageIndex;
            public int ChildCount;
            public IntPtr Data;
        }

    }
}
