using System.Drawing;
using System.Windows.Forms;
using PWGGlobals;

namespace CommonComponents
{
    /// <summary>
    /// Menu ad albero con abilitazione a livelli: un nodo e' abilitato quando il livello impostato
    /// non e' 0 ed e' minore del numero del nodo (0x01 abilita tutto, 0x02 solo i nodi 3 e 255)
    /// </summary>
    public class TreeMenu : TreeView
    {
        private byte enableLevel = 0;
        private TreeNode idleNode;

        public Color DisabledColor { get; set; } = Color.Gray;
        public Color IdleBackColor { get; set; } = Color.LightSkyBlue;
        public bool IdleHighlight { get; set; }
        /// <summary>
        /// Con false il nodo radice non si vede e i suoi figli stanno al primo livello
        /// </summary>
        public bool RootVisible { get; set; } = true;

        public void Create(TreeMenuNode[] nodes, Image[] images)
        {
            Nodes.Clear();
            if (images.Length > 0)
            {
                ImageList = new ImageList();
                ImageList.Images.AddRange(images);
            }
            foreach (TreeMenuNode node in nodes)
                AddNode(node);
        }

        /// <summary>
        /// Aggiunge il nodo sotto il suo padre; un nodo con lo stesso nome gia' presente resta com'e'
        /// </summary>
        public void AddNode(TreeMenuNode node)
        {
            if (Nodes.Find(node.Name, true).Length > 0 || (!RootVisible && string.IsNullOrEmpty(node.Parent)))
                return;
            TreeNode[] parent = Nodes.Find(node.Parent, true);
            TreeNodeCollection where = parent.Length > 0 ? parent[0].Nodes : Nodes;
            TreeNode tn = where.Add(node.Name, StaticGlobals.LOC.GetString(node.textIDS), node.Image, node.Image);
            tn.Tag = node;
            SetNodeState(tn);
            if (tn.Parent != null)
                tn.Parent.Expand();
        }

        /// <summary>
        /// Ritraduce i testi dei nodi nella lingua corrente
        /// </summary>
        public void TranslateNodes()
        {
            TranslateNodes(Nodes);
        }

        private void TranslateNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode tn in nodes)
            {
                tn.Text = StaticGlobals.LOC.GetString(((TreeMenuNode)tn.Tag).textIDS);
                TranslateNodes(tn.Nodes);
            }
        }

        public void EnableNodes(byte enableFlag)
        {
            enableLevel = enableFlag;
            foreach (TreeNode tn in Nodes)
                SetTreeState(tn);
        }

        public byte GetEnableLevel()
        {
            return enableLevel;
        }

        private bool IsEnabled(TreeNode tn)
        {
            return enableLevel != 0 && enableLevel < ((TreeMenuNode)tn.Tag).Level;
        }

        private void SetTreeState(TreeNode tn)
        {
            SetNodeState(tn);
            foreach (TreeNode child in tn.Nodes)
                SetTreeState(child);
        }

        private void SetNodeState(TreeNode tn)
        {
            tn.ForeColor = IsEnabled(tn) ? ForeColor : DisabledColor;
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Un nodo disabilitato non si puo' selezionare
            if (e.Node != null && !IsEnabled(e.Node))
                e.Cancel = true;
            base.OnBeforeSelect(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!IdleHighlight)
                return;
            TreeNode tn = GetNodeAt(e.Location);
            if (tn == idleNode)
                return;
            if (idleNode != null)
                idleNode.BackColor = BackColor;
            idleNode = tn;
            if (tn != null && IsEnabled(tn))
                tn.BackColor = IdleBackColor;
        }
    }
}
