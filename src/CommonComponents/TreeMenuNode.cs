namespace CommonComponents
{
    /// <summary>
    /// Nodo del menu: nome, nodo padre, id del testo da tradurre, immagine e livello di abilitazione
    /// </summary>
    public class TreeMenuNode
    {
        public string Name;
        public string Parent;
        public string textIDS;
        public int Image;
        public int Level;

        public TreeMenuNode(string name, string parent, string textIDS, int image, int level)
        {
            Name = name;
            Parent = parent;
            this.textIDS = textIDS;
            Image = image;
            Level = level;
        }
    }
}
