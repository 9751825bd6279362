/*
 * Keeps per-tab surface-mount part counts in step with components being added or removed. It also
 * steps selected posts up or down by rewriting their library file names, and finds which
 * components depend on a given post or accessory. Height changes start in IncreasePostSize or
 * DecreasePostSize. These first refuse the change if any selected post is listed in a roof's or
 * canopy's post locations, then call ModifyPostHeight. ModifyPostHeight swaps a post only when a
 * library folder with the new name exists. The surface-mount methods share
 * dt.SurfaceMountDictionary, keyed by part number: adding raises Qty and records the component as
 * a dependent, and removing lowers Qty and drops an entry whose Qty reaches exactly zero. The
 * lookups scan the design panel's Component2D children through their PostLocations,
 * RVPostLocations and AccessoryLocations lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using PlayDesigner.Data_Structures;
using PlayDesignerData;

namespace PlayDesigner.UI
{
    public partial class DesignTabFunctions
    {
        /// <summary>
        /// Adds one component's surface-mount parts to the tab-wide dictionary. The footing points
        /// are first grouped by part number in a local dictionary, so each part is merged into
        /// dt.SurfaceMountDictionary only once, and the component is recorded as a dependent of
        /// each part it uses.
        /// </summary>
        public static void AddToSurfaceMountDictionary(DesignTab dt, Component2D component)
        {
            // Any exception is written to the console and swallowed, and parts already merged into
            // dt.SurfaceMountDictionary before the failure stay merged.
            try
            {
                Dictionary<string, SurfaceMountType> newSMDictionary = new Dictionary<string, SurfaceMountType>();
                //this builds  a dictionary of the changes to be made for each smt part number
                foreach (var fp in component.FootingPoints)
                {
                    // Footing points whose part number reads "None" carry no surface mount and are
                    // skipped.
                    if (fp.SM_PartNumber.ToString() != "None")
                    {
                        // Each local entry starts with this component as its only dependent, and
                        // later steps only ever add this same ID, so each local Dependents holds
                        // exactly one pair.
                        SurfaceMountType smtPart = new SurfaceMountType { PartNumber = fp.SM_PartNumber, Description = fp.SM_Description, Quantity = Convert.ToInt32(fp.SM_Qty), Dependents = new Dictionary<Guid, string> { { component.ID, component.ComponentName } } };
                        // A count of zero is treated as one, so every footing point with a part
                        // number counts at least one part.
                        if (smtPart.Quantity == 0 && smtPart.PartNumber != "None") smtPart.Quantity = 1;
                        // Only EFO footings copy Quantity into Qty; for other footing types Qty
                        // keeps the value a new SurfaceMountType starts with, and it is Qty, not
                        // Quantity, that is merged into the tab dictionary below.
                        if (fp.FootingType == "EFO") smtPart.Qty = smtPart.Quantity;

                        if (!newSMDictionary.ContainsKey(smtPart.PartNumber))
                        {
                            newSMDictionary.Add(fp.SM_PartNumber, smtPart);
                        }
                        else
                        {
                            // A repeated part number adds that point's Quantity to the first
                            // entry's Qty. Example: an EFO point with quantity 2, then another
                            // point with quantity 3 for the same part, gives Qty 2 and then 5.
                            newSMDictionary[fp.SM_PartNumber].Qty = newSMDictionary[fp.SM_PartNumber].Qty + smtPart.Quantity;
                            if (!newSMDictionary[fp.SM_PartNumber].Dependents.ContainsKey(component.ID)) newSMDictionary[fp.SM_PartNumber].Dependents.Add(component.ID, component.ComponentName);
                        }
                    }
                }

                //we're going to update the SMT dictionary here by incrementing the quantities of each part number as needed
                foreach (KeyValuePair<string, SurfaceMountType> val in newSMDictionary)
                {
                    // Keys equal to "None" are left out of the tab dictionary.
                    if (val.Key.ToString() == "None")
                    {
                    }
                    else if (dt.SurfaceMountDictionary.ContainsKey(val.Key))
                    {
                        //safe to update quantities now
                        dt.SurfaceMountDictionary[val.Key].Qty = dt.SurfaceMountDictionary[val.Key].Qty + val.Value.Qty;
                        // For a part already in the tab, the local Qty is added to the running
                        // total; First() is this component, the local entry's only dependent, and
                        // the ContainsKey test avoids a duplicate-key exception when the same
                        // component is added again.
                        if (!dt.SurfaceMountDictionary[val.Key].Dependents.ContainsKey(val.Value.Dependents.First().Key)) dt.SurfaceMountDictionary[val.Key].Dependents.Add(val.Value.Dependents.First().Key, val.Value.Dependents.First().Value);
                    }
                    else
                    {
                        // A new part is stored as the local SurfaceMountType instance itself,
                        // which already holds its Qty and this component as dependent.
                        dt.SurfaceMountDictionary.Add(val.Key, val.Value);
                        dt.SurfaceMountDictionary[val.Key].Qty = val.Value.Qty;
                        if (!dt.SurfaceMountDictionary[val.Key].Dependents.ContainsKey(val.Value.Dependents.First().Key)) dt.SurfaceMountDictionary[val.Key].Dependents.Add(val.Value.Dependents.First().Key, val.Value.Dependents.First().Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Undoes AddToSurfaceMountDictionary for one component: it totals the component's footing
        /// points per part number, subtracts each total from the matching tab entry, and removes
        /// the entry when the result is exactly zero. Exceptions are written to the console and
        /// swallowed, so a failure can leave some parts already decremented.
        /// </summary>
        public static void RemoveFromSurfaceMountDictionary(DesignTab dt, Component2D component)
        {
            try
            {
                Dictionary<string, SurfaceMountType> newSMDictionary = new Dictionary<string, SurfaceMountType>();

                foreach (var fp in component.FootingPoints)
                {
                    if (fp.SM_PartNumber.ToString() != "None")
                    {
                        SurfaceMountType smtPart = new SurfaceMountType { PartNumber = fp.SM_PartNumber, Description = fp.SM_Description, Quantity = Convert.ToInt32(fp.SM_Qty), Dependents = new Dictionary<Guid, string> { { component.ID, component.ComponentName } } };
                        // A zero count becomes one and Qty is then raised to at least Quantity, so
                        // the first point of each part contributes no less than its stated count,
                        // whatever its footing type.
                        if (smtPart.Quantity == 0)
                        {
                            smtPart.Quantity = 1;
                            smtPart.Qty = smtPart.Quantity;
                        }
                        if (smtPart.Quantity > smtPart.Qty) smtPart.Qty = smtPart.Quantity; //trying to accomodate qty that's greater than 1 but wasn't updated properly

                        if (!newSMDictionary.ContainsKey(smtPart.PartNumber))
                        {
                            newSMDictionary.Add(fp.SM_PartNumber, smtPart);
                        }
                        else
                        {
                            // Further points with the same part number add their Quantity to the
                            // first point's Qty, as in the add method.
                            newSMDictionary[fp.SM_PartNumber].Qty = newSMDictionary[fp.SM_PartNumber].Qty + smtPart.Quantity;
                            if (!newSMDictionary[fp.SM_PartNumber].Dependents.ContainsKey(component.ID)) newSMDictionary[fp.SM_PartNumber].Dependents.Add(component.ID, component.ComponentName);
                        }
                    }
                }

                //we're going to update the SMT dictionary here by decrementing the quantities of each part number as needed
                foreach (KeyValuePair<string, SurfaceMountType> val in newSMDictionary)
                {
                    if (val.Key.ToString() == "None")
                    {
                    }
                    else
                    {
                        // Parts that are missing from the tab dictionary are passed over. Only Qty
                        // changes here; the component stays listed in the entry's Dependents.
                        if (dt.SurfaceMountDictionary.ContainsKey(val.Key))
                        {
                            //safe to update quantities now
                            dt.SurfaceMountDictionary[val.Key].Qty = dt.SurfaceMountDictionary[val.Key].Qty - val.Value.Qty;
                        }

                        // An entry is dropped only when Qty lands exactly on zero; a positive or
                        // negative result leaves it in place. Example: tab Qty 4 minus a component
                        // total of 4 gives 0 and the part is removed, while 4 minus 1 leaves 3.
                        if (dt.SurfaceMountDictionary.ContainsKey(val.Key) && dt.SurfaceMountDictionary[val.Key].Qty == 0)
                        {
                            dt.SurfaceMountDictionary.Remove(val.Key);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Steps each selected post's height by userSelectedIncrement, which is +1 or -1 from the
        /// callers, by building a new library file name and swapping the post for it. Standard
        /// posts, post insertables and revolution posts are handled in that order, each with its
        /// own limits and library folder. Names are split on '-' and must have at least six parts:
        /// a height code at index 1, a part checked for "F" at index 2, and two numbers at indexes
        /// 4 and 5, with an optional trailing "SM".
        /// </summary>
        public static void ModifyPostHeight(DesignTab dt, int userSelectedIncrement)
        {
            List<Guid> postsList = DesignTabFunctions.GetPostListFromViewport3D(dt, dt._quavivanViewport3D.SelectedComponents.AsEnumerable());
            List<Guid> postIns = DesignTabFunctions.GetPostInsListFromViewport3D(dt, dt._quavivanViewport3D.SelectedComponents.AsEnumerable());
            List<Guid> revolutionPosts = DesignTabFunctions.GetRVPostListFromViewport3D(dt, dt._quavivanViewport3D.SelectedComponents.AsEnumerable());

            // This flag is declared once for the whole method and never reset, so once any post
            // sets it, later posts in every group are swapped whenever their target folder exists.
            bool isComponentValidForModification = false;

            if (postsList.Count > 0)
            {
                foreach (Guid id in postsList)
                {
                    Component2D component2D = DesignTabFunctions.GetComponent2DFromID(dt, id);
                    string newFileName = string.Empty;

                    string[] fileNamePortions = component2D.FileName.Split('-');
                    int increment = 12;
                    // A letter F in the third part marks a user-entered height. Such names are
                    // kept unchanged unless they reach one of the fixed top sizes below.
                    bool isFileNameAUserInputHeight = fileNamePortions[2].ToUpper().Contains("F");
                    // Example with step +1: "S-1010-A-0-100-110" gives height code 1011 and raises
                    // parts 4 and 5 by 12 each to "112" and "122", so the new name is
                    // "S-1011-A-0-112-122".
                    string FileNamePortion1 = (int.Parse(fileNamePortions[1]) + (userSelectedIncrement)).ToString();
                    string FileNamePartPortion4 = ((int.Parse(fileNamePortions[4]) + (userSelectedIncrement * increment)).ToString("000"));
                    string FileNamePartPortion5 = ((int.Parse(fileNamePortions[5]) + (userSelectedIncrement * increment)).ToString("000"));

                    // After the "000" formatting, part 4 is kept at 7 or more and part 5 at 12 or
                    // more.
                    if (System.Convert.ToInt32(FileNamePartPortion4) < 7) FileNamePartPortion4 = "007";
                    if (System.Convert.ToInt32(FileNamePartPortion5) < 12) FileNamePartPortion5 = "012";
                    // Height code limits are at most 1023, or 1020 when the name contains "-SM",
                    // and at least 1004, or 1001 for SM. The 1023 test runs first, so the SM cap
                    // of 1020 replaces it.
                    if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) > 1023) FileNamePortion1 = "1023";
                    if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) > 1020 && component2D.FileName.Contains("-SM")) FileNamePortion1 = "1020"; //SMT size
                    //min height is 100 unless it's a SMT
                    if (!component2D.FileName.Contains("-SM"))
                    {
                        if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) < 1004) FileNamePortion1 = "1004";
                    }
                    else
                    {
                        if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) < 1001) FileNamePortion1 = "1001";
                    }

                    if (!isFileNameAUserInputHeight)
                    {
                        newFileName = fileNamePortions[0] + "-" + FileNamePortion1 + "-" + fileNamePortions[2] + "-" + fileNamePortions[3] + "-" + FileNamePartPortion4 + "-" + FileNamePartPortion5;
                        if (component2D.FileName.Contains("-SM")) newFileName = newFileName + "-SM";
                        isComponentValidForModification = true;
                    }
                    else
                        newFileName = component2D.FileName;

                    // At the top size, a fixed name replaces the computed parts, and this happens
                    // even for user-entered heights. The test compares strings, so a computed code
                    // of exactly 1020 or 1023 also takes this path.
                    if (FileNamePortion1 == "1020" && component2D.FileName.Contains("-SM"))
                    {
                        newFileName = "S-1020-" + fileNamePortions[2] + "-0-235-240-SM";
                        isComponentValidForModification = true;
                    }
                    if (FileNamePortion1 == "1023" && !component2D.FileName.Contains("-SM"))
                    {
                        newFileName = "S-1023-" + fileNamePortions[2] + "-0-235-276";
                        isComponentValidForModification = true;
                    }

                    // The folder path joins LibraryPath, "Posts\" and the name with no separator
                    // added, so LibraryPath must end with one. A missing folder ends the whole
                    // method: the remaining posts and the insertable and revolution groups are
                    // left unchanged, while posts swapped earlier keep their new size.
                    if ((newFileName == string.Empty) || (!System.IO.Directory.Exists(dt.MainWindow.LibraryPath + @"Posts\" + newFileName))) // if post is not valid
                    {
                        return;
                    }
                    else
                    {
                        if (isComponentValidForModification)
                        {
                            // Each post is swapped and recoloured separately, with one ID per
                            // call.
                            List<Guid> guidList = new List<Guid>() { id };
                            dt.DesignPanel.SwapPostsKeepCap(newFileName, guidList);
                            RecolorPosts(dt, guidList);
                        }
                    }
                }
            }

            // Post insertables follow the same rules as standard posts. Only the fixed top-size
            // names start with "P-", and the folder checked is "Post Insertable\".
            if (postIns.Count > 0)
            {
                foreach (Guid id in postIns)
                {
                    Component2D component2D = DesignTabFunctions.GetComponent2DFromID(dt, id);
                    string newFileName = string.Empty;

                    string[] fileNamePortions = component2D.FileName.Split('-');
                    int increment = 12;
                    bool isFileNameAUserInputHeight = fileNamePortions[2].ToUpper().Contains("F");
                    string FileNamePortion1 = (int.Parse(fileNamePortions[1]) + (userSelectedIncrement)).ToString();
                    string FileNamePartPortion4 = ((int.Parse(fileNamePortions[4]) + (userSelectedIncrement * increment)).ToString("000"));
                    string FileNamePartPortion5 = ((int.Parse(fileNamePortions[5]) + (userSelectedIncrement * increment)).ToString("000"));

                    if (System.Convert.ToInt32(FileNamePartPortion4) < 7) FileNamePartPortion4 = "007";
                    if (System.Convert.ToInt32(FileNamePartPortion5) < 12) FileNamePartPortion5 = "012";
                    if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) > 1023) FileNamePortion1 = "1023";
                    if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) > 1020 && component2D.FileName.Contains("-SM")) FileNamePortion1 = "1020"; //SMT size
                    //min height is 100 unless it's a SMT
                    if (!component2D.FileName.Contains("-SM"))
                    {
                        if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) < 1004) FileNamePortion1 = "1004";
                    }
                    else
                    {
                        if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) < 1001) FileNamePortion1 = "1001";
                    }

                    if (!isFileNameAUserInputHeight)
                    {
                        newFileName = fileNamePortions[0] + "-" + FileNamePortion1 + "-" + fileNamePortions[2] + "-" + fileNamePortions[3] + "-" + FileNamePartPortion4 + "-" + FileNamePartPortion5;
                        if (component2D.FileName.Contains("-SM")) newFileName = newFileName + "-SM";
                        isComponentValidForModification = true;
                    }
                    else
                        newFileName = component2D.FileName;

                    if (FileNamePortion1 == "1020" && component2D.FileName.Contains("-SM"))
                    {
                        newFileName = "P-1020-" + fileNamePortions[2] + "-0-235-240-SM";
                        isComponentValidForModification = true;
                    }
                    if (FileNamePortion1 == "1023" && !component2D.FileName.Contains("-SM"))
                    {
                        newFileName = "P-1023-" + fileNamePortions[2] + "-0-235-276";
                        isComponentValidForModification = true;
                    }

                    if ((newFileName == string.Empty) || (!System.IO.Directory.Exists(dt.MainWindow.LibraryPath + @"Post Insertable\" + newFileName))) // if post is not valid
                    {
                        return;
                    }
                    else
                    {
                        if (isComponentValidForModification)
                        {
                            List<Guid> guidList = new List<Guid>() { id };
                            dt.DesignPanel.SwapPostsKeepCap(newFileName, guidList);
                            RecolorPosts(dt, guidList);
                        }
                    }
                }
            }

            // Revolution posts step parts 1, 4 and 5 by six per increment, with no F check and no
            // lower bounds on parts 4 and 5. Example with step +1: "S-10030-A-0-024-030" becomes
            // "S-10036-A-0-030-036".
            if (revolutionPosts.Count > 0)
            {
                foreach (Guid id in revolutionPosts)
                {
                    Component2D component2D = DesignTabFunctions.GetComponent2DFromID(dt, id);
                    string newFileName = string.Empty;

                    string[] fileNamePortions = component2D.FileName.Split('-');
                    int increment = 6;
                    // The scaled step is a double, so the sums are doubles; whole values still
                    // print as plain digits, and "000" keeps parts 4 and 5 padded to three digits.
                    double userIncrment = (userSelectedIncrement * increment);
                    string FileNamePortion1 = (int.Parse(fileNamePortions[1]) + (userIncrment)).ToString();
                    string FileNamePartPortion4 = ((int.Parse(fileNamePortions[4]) + (userIncrment)).ToString("000"));
                    string FileNamePartPortion5 = ((int.Parse(fileNamePortions[5]) + (userIncrment)).ToString("000"));

                    // The bounds test the height code plus userSelectedIncrement: a sum above
                    // 10168 sets the code to 10168, and a sum below 10018 sets it to 10018.
                    if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) > 10168) FileNamePortion1 = "10168";
                    if ((int.Parse(fileNamePortions[1]) + (userSelectedIncrement)) < 10018) FileNamePortion1 = "10018";

                    // A code exactly at either limit uses a fixed name, 10168 with parts 126 and
                    // 168 or 10018 with parts 012 and 018, and keeps any "-SM" suffix.
                    if (FileNamePortion1 != "10168" && FileNamePortion1 != "10018")
                    {
                        newFileName = fileNamePortions[0] + "-" + FileNamePortion1 + "-" + fileNamePortions[2] + "-" + fileNamePortions[3] + "-" + FileNamePartPortion4 + "-" + FileNamePartPortion5;
                        if (component2D.FileName.Contains("-SM")) newFileName = newFileName + "-SM";
                        isComponentValidForModification = true;
                    }
                    else if (FileNamePortion1 == "10168")
                    {
                        newFileName = "S-10168-" + fileNamePortions[2] + "-0-126-168";
                        if (component2D.FileName.Contains("-SM")) newFileName = newFileName + "-SM";
                        isComponentValidForModification = true;
                    }
                    else if (FileNamePortion1 == "10018")
                    {
                        newFileName = "S-10018-" + fileNamePortions[2] + "-0-012-018";
                        if (component2D.FileName.Contains("-SM")) newFileName = newFileName + "-SM";
                        isComponentValidForModification = true;
                    }
                    else
                        newFileName = component2D.FileName;

                    // The same stop rule as for standard posts applies, checked against the "Posts
                    // - Revolution\" folder.
                    if ((newFileName == string.Empty) || (!System.IO.Directory.Exists(dt.MainWindow.LibraryPath + @"Posts - Revolution\" + newFileName))) // if post is not valid
                    {
                        return;
                    }
                    else
                    {
                        if (isComponentValidForModification)
                        {
                            List<Guid> guidList = new List<Guid>() { id };
                            dt.DesignPanel.SwapPostsKeepCap(newFileName, guidList);
                            RecolorPosts(dt, guidList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises the selected posts one step unless any of them is listed in the post locations of
        /// a roof or canopy. The selected IDs of the three post families are unioned, which drops
        /// duplicates, and each ID is checked against every Component2D on the design panel.
        /// </summary>
        public static void IncreasePostSize(DesignTab dt)
        {
            IEnumerable<Guid> query = from modelVisual3D in dt._quavivanViewport3D.SelectedComponents.AsEnumerable()
                                      where modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POSTS"
                                      select (modelVisual3D as Component3D).ID;
            List<Guid> postsList = query.ToList<Guid>();
            IEnumerable<Guid> query2 = from modelVisual3D in dt._quavivanViewport3D.SelectedComponents.AsEnumerable()
                                       where modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POST INSERTABLE"
                                       select (modelVisual3D as Component3D).ID;
            List<Guid> postInsList = query2.ToList<Guid>();
            IEnumerable<Guid> query3 = from modelVisual3D in dt._quavivanViewport3D.SelectedComponents.AsEnumerable()
                                       where modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POSTS - REVOLUTION"
                                       select (modelVisual3D as Component3D).ID;
            List<Guid> revPostsList = query3.ToList<Guid>();
            IEnumerable<Guid> guidlist = postsList.Union(postInsList).Union(revPostsList);
            bool shouldExecute = true;
            foreach (Guid postID in guidlist)
            {
                // The work grows with the number of selected posts times panel components times
                // their location entries.
                foreach (Component2D component2D in from component2d in dt.DesignPanel.Children.Cast<UIElement>()
                                                    where component2d is Component2D
                                                    select component2d as Component2D)
                {
                    if (component2D.PostLocations.Count > 0)
                    {
                        foreach (PostInformation postInfo in component2D.PostLocations)
                        {
                            // Families are matched by upper-case Contains, so any family whose
                            // name contains ROOFS or CANOPIES blocks the change.
                            if (postInfo.PostID == postID && (component2D.Family.ToUpper().Contains("ROOFS") || component2D.Family.ToUpper().Contains("CANOPIES")))
                            {
                                shouldExecute = false;
                                // break leaves only the inner location loop. Scanning goes on, but
                                // shouldExecute never turns back to true.
                                break;
                            }
                        }
                    }
                    if (component2D.RVPostLocations.Count > 0)
                    {
                        foreach (PostInformation postInfo in component2D.RVPostLocations)
                        {
                            if (postInfo.PostID == postID && (component2D.Family.ToUpper().Contains("ROOFS") || component2D.Family.ToUpper().Contains("CANOPIES")))
                            {
                                shouldExecute = false;
                                break;
                            }
                        }

                    }
                }
            }
            if (shouldExecute)
            {
                // ModifyPostHeight rebuilds its own lists from the current selection, so the lists
                // here serve only the check. Dimensions are refreshed after the swap.
                DesignTabFunctions.ModifyPostHeight(dt, 1);
                DesignTabFunctions.RefreshDimensions(dt, false);
            }
        }


        /// <summary>
        /// Lowers the selected posts one step with the same roof and canopy check. This check
        /// covers standard posts, post insertables and revolution posts.
        /// </summary>
        public static void DecreasePostSize(DesignTab dt)
        {
            IEnumerable<Guid> query = from modelVisual3D in dt._quavivanViewport3D.SelectedComponents.AsEnumerable()
                                      where modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POSTS"
                                      select (modelVisual3D as Component3D).ID;
            List<Guid> postsList = query.ToList<Guid>();
            IEnumerable<Guid> query2 = from modelVisual3D in dt._quavivanViewport3D.SelectedComponents.AsEnumerable()
                                       where modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POSTS - REVOLUTION"
                                       select (modelVisual3D as Component3D).ID;
            List<Guid> revPostsList = query2.ToList<Guid>();
            // Insertables come from the shared helper instead of an inline query, which applies
            // the same family filter.
            IEnumerable<Guid> guidList = postsList.Union(DesignTabFunctions.GetPostInsListFromViewport3D(dt, dt._quavivanViewport3D.SelectedComponents.AsEnumerable())).Union(revPostsList);
            bool shouldExecute = true;
            foreach (Guid postID in guidList)
            {
                
                foreach (Component2D component2D in from component2d in dt.DesignPanel.Children.Cast<UIElement>()
                                                    where component2d is Component2D
                                                    select component2d as Component2D)
                {
                    if (component2D.PostLocations.Count > 0)
                    {
                        foreach (PostInformation postInfo in component2D.PostLocations)
                        {
                            if (postInfo.PostID == postID && (component2D.Family.ToUpper().Contains("ROOFS") || component2D.Family.ToUpper().Contains("CANOPIES")))
                            {
                                shouldExecute = false;
                                break;
                            }
                        }
                    }
                    if (component2D.RVPostLocations.Count > 0)
                    {
                        foreach (PostInformation postInfo in component2D.RVPostLocations)
                        {
                            if (postInfo.PostID == postID && (component2D.Family.ToUpper().Contains("ROOFS") || component2D.Family.ToUpper().Contains("CANOPIES")))
                            {
                                shouldExecute = false;
                                break;
                            }
                        }                        
                    }
                }
            }
            if (shouldExecute)
            {
                // A step of -1 lowers each post by one height code, subject to the minimums in
                // ModifyPostHeight.
                DesignTabFunctions.ModifyPostHeight(dt, -1);
                DesignTabFunctions.RefreshDimensions(dt, false);
            }
        }

        /// <summary>
        /// Returns the IDs of selected 3D items whose matching 2D component has the family "POSTS".
        /// The match is upper-case and exact, so revolution posts and insertables are left out, and
        /// items that are not Component3D are skipped.
        /// </summary>
        public static List<Guid> GetPostListFromViewport3D(DesignTab dt, IEnumerable<ModelVisual3D> datalist)
        {
            IEnumerable<Guid> query = from modelVisual3D in datalist
                                      where modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POSTS"
                                      select (modelVisual3D as Component3D).ID;
            return query.ToList<Guid>();
        }

        /// <summary>
        /// Same filter as the standard-post list, matching the family "POST INSERTABLE" exactly.
        /// </summary>
        public static List<Guid> GetPostInsListFromViewport3D(DesignTab dt, IEnumerable<ModelVisual3D> datalist)
        {
            IEnumerable<Guid> query = from modelVisual3D in datalist
                                      where modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POST INSERTABLE"
                                      select (modelVisual3D as Component3D).ID;
            return query.ToList<Guid>();
        }

        /// <summary>
        /// Same filter as the standard-post list, matching the family "POSTS - REVOLUTION" exactly.
        /// </summary>
        public static List<Guid> GetRVPostListFromViewport3D(DesignTab dt, IEnumerable<ModelVisual3D> datalist)
        {
            IEnumerable<Guid> query = from modelVisual3D in datalist
                                      where modelVisual3D is Component3D && DesignTabFunctions.GetComponent2DFromID(dt, (modelVisual3D as Component3D).ID).Family.ToUpper() == "POSTS - REVOLUTION"
                                      select (modelVisual3D as Component3D).ID;
            return query.ToList<Guid>();
        }

        /// <summary>
        /// Reports whether any component on the design panel, of any family, lists id in its
        /// PostLocations or RVPostLocations. The first match returns true at once; no match, or an
        /// exception written to the console, gives false.
        /// </summary>
        public static bool DependentPostsForGuid(DesignTab dt, Guid id)
        {
            bool isDependent = false;

            try
            {
                foreach (Component2D component2D in from component2d in dt.DesignPanel.Children.Cast<UIElement>()
                                                    where component2d is Component2D
                                                    select component2d as Component2D)
                {
                    if (component2D.PostLocations.Count > 0)
                    {
                        foreach (PostInformation postInfo in component2D.PostLocations)
                        {
                            if (postInfo.PostID == id) return true;
                        }
                    }

                    if (component2D.RVPostLocations.Count > 0)
                    {
                        foreach (PostInformation postInfo in component2D.RVPostLocations)
                        {
                            if (postInfo.PostID == id) return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return isDependent;
        }

        /// <summary>
        /// Collects the components that list id among their post locations. A component is added
        /// once per matching entry, so one that lists the post twice, or in both PostLocations and
        /// RVPostLocations, appears more than once.
        /// </summary>
        public static List<Component2D> GetDependentItemsForPostID(DesignTab dt, Guid id)
        {
            List<Component2D> dependentList = new List<Component2D>();

            foreach (Component2D component2D in from component2d in dt.DesignPanel.Children.Cast<UIElement>()
                                                where component2d is Component2D
                                                select component2d as Component2D)
            {
                if (component2D.PostLocations.Count > 0)
                {
                    foreach (PostInformation postInfo in component2D.PostLocations)
                    {
                        if (postInfo.PostID == id) dependentList.Add(component2D);
                    }
                }

                if (component2D.RVPostLocations.Count > 0)
                {
                    foreach (PostInformation postInfo in component2D.RVPostLocations)
                    {
                        if (postInfo.PostID == id) dependentList.Add(component2D);
                    }
                }
            }
            return dependentList;
        }

        /// <summary>
        /// Finds the posts whose AccessoryLocations include id, and returns an empty list for a
        /// null tab. The family test uses Contains("POSTS"), so revolution posts match too, but
        /// "POST INSERTABLE" does not.
        /// </summary>
        public static List<Component2D> GetPostFromPostCapID(DesignTab dt, Guid id)
        {
            List<Component2D> dependentList = new List<Component2D>();

            if (dt != null)
            {
                foreach (Component2D component2D in from component2d in dt.DesignPanel.Children.Cast<UIElement>()
                                                    where component2d is Component2D
                                                    select component2d as Component2D)
                {
                    if (component2D.Family.ToUpper().Contains("POSTS"))
                    {
                        if (component2D.AccessoryLocations.Count > 0)
                        {
                            foreach (AccessoryInformation accessoryInfo in component2D.AccessoryLocations)
                            {
                                if (accessoryInfo.AccessoryID == id) 
                                { 
                                    dependentList.Add(component2D); 
                                    // Stops at the first matching accessory, so each post is
                                    // listed at most once.
                                    break;
                                }
                            }
                        }
                    }                    
                }
            }
            
            return dependentList;
        }        
    }
}
