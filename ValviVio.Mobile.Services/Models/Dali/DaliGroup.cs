/*
 * A numbered group whose constructor sets Id and builds a default name, so 3 gives "Group 3".
 */
namespace ValviVio.Mobile.Services.Models.Dali
{
    public class DaliGroup
    {
        public DaliGroup(int group)
        {
            Id = group;
            Name = "Group " + group.ToString();
        }

        public string Name { get; set; }

        public int Id { get; set; }
    }
}
