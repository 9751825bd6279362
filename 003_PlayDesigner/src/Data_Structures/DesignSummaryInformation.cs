/*
 * Carries project and dealer details for a design summary and builds two proposal letter
 * paragraphs from them each time they are read. DealerImage, LetterBody1 and LetterBody2 are
 * computed, and their empty setters silently discard any value assigned to them.
 */
using PlayDesignerData;

namespace PlayDesigner.Data_Structures
{
    public class DesignSummaryInformation
    {
        public string   RepCompanyName        {get;set;}
            public string ProjectName           {get;set;}
                public string ProjectLocation   {get;set;}
                    public string ProjectNumber {get;set;}
                        public string UserCapacity  {get;set;}
                            public string AgeGroups     {get;set;}
                                public string Dimensions    {get;set;}
                                    /// <summary>
                                    /// The config is loaded on every read, so the logo path
                                    /// reflects the current config rather than a value captured
                                    /// earlier.
                                    /// </summary>
                                    public string DealerImage {get => GlobalPlayDesignerConfigSettings.LoadPlayDesignerConfig ().LogoImagePath ; 
                                                               set{}}

        /// <summary>
        /// The placeholders take RepCompanyName, ProjectName and ProjectLocation in that order:
        /// with "Dealer X", "Park" and "Springfield" the text begins "Dealer X is very pleased ...
        /// for the Park located in Springfield". Null values become empty text.
        /// </summary>
        public string  LetterBody1
            { get => string.Format("{0} is very pleased to present this Proposal for consideration for the {1} located in {2}. Quavivan Systems " +
                "has been providing recreational playground equipment for over 25 years and has developed the right mix of world-class capabilities to meet " +
                "the initial and continuing needs of their customers. We believe our proposal will meet or exceed your project’s requirements and will deliver the greatest value to you.", RepCompanyName, ProjectName, ProjectLocation);
                set { } 
            }

        public string LetterBody2
        {
            // ProjectName fills both {1} and {3}, and ProjectNumber comes right after the "#"
            // sign.
            get => string.Format ("{0} has developed a custom playground configuration based on the requirements as they have been presented for the {1} playground project. Our custom design will provide a safe and affordable playground environment that is aesthetically pleasing, full of fun for all users and uniquely satisfies your specific requirements. In addition, proposal #{2} has been designed with a focus on safety, and is fully compliant with ASTM F1487 and CPSC playground safety standards.\r\n\r\nWe invite you to review this proposal for the {3} playground project and to contact us with any questions that you may have.\r\n\r\nThank you in advance for giving us the opportunity to make this project a success.",RepCompanyName ,ProjectName ,ProjectNumber,ProjectName  );
            set { } }
    }
}
