/*
 * Flattens an action descriptor into one nested QaValue map covering its inputs, placement and
 * lifecycle settings. Enum members are written by name, except RequiredContext and CancelOnChange,
 * which go in as integers. Absent rule or catalog keys become empty text, and an absent element or
 * activation becomes QaValue.Null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts {
    public static class QaActionSignature {
        static QaValue Map(params (string name,QaValue value)[] fields)=>
            QaValue.Map(fields.Select(p=>new KeyValuePair<string,QaValue>(p.name,p.value)));
        public static QaValue Value(QaActionDescriptor action) {
            // Recursive: each input field writes its child fields and its element descriptor
            // through this same function, so nesting follows the descriptor tree.
            QaValue Field(QaInputField f)=>Map(
                ("name",QaValue.Text(f.Name)),("kind",QaValue.Text(f.Kind.ToString())),("unit",QaValue.Text(f.Unit)),
                ("required",QaValue.Boolean(f.Required)),("rule",QaValue.Text(f.RuleKey??"")),
                ("catalog",QaValue.Text(f.CatalogKey??"")),("life",QaValue.Boolean(f.RequiresLifeVersion)),
                ("fields",QaValue.List(f.Fields.Select(Field))),
                ("element",f.Element==null?QaValue.Null:Field(f.Element)));
            // Inputs, phases and required features keep their declared order.
            return Map(
                ("inputs",QaValue.List(action.Inputs.Select(Field))),("site",QaValue.Text(action.Site.ToString())),
                ("kind",QaValue.Text(action.Kind.ToString())),("mutation",QaValue.Text(action.Mutation.ToString())),
                ("context",QaValue.Integer((int)action.RequiredContext)),("lifetime",QaValue.Text(action.Lifetime.ToString())),
                ("activation",action.Activation==null?QaValue.Null:Map(("creation",QaValue.Text(action.Activation.Creation.ToString())),
                    ("activation",QaValue.Text(action.Activation.Activation.ToString())),("observed",QaValue.Text(action.Activation.ObservedAt.ToString())),
                    ("cancel",QaValue.Integer((int)action.Activation.CancelOnChange)))),
                ("phases",QaValue.List(action.Phases.Select(p=>QaValue.Text(p.ToString())))),
                ("dependencies",QaValue.List(action.RequiredFeatures.Select(QaValue.Text))));
        }
    }
}
